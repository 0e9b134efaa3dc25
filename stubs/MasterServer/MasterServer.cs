// Stand-in for the engine maker's master server: lists game hosts over loopback TCP.
// UTF-8 text lines, fields split by tabs:
//   "HOST type name comment listenPort limit players": registers (or updates) the host behind
//       this connection, listed with the address it connected from until the connection closes.
//   "LIST type": answered by one "ip port players limit name comment" line per host, then "END".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MasterServerStub
{
	public class Server
	{
		class Entry { public string type, name, comment, ip, port, limit, players; }

		readonly List<Entry> hosts = new List<Entry>();	// also the lock for conns
		readonly List<TcpClient> conns = new List<TcpClient>();
		readonly int port;
		TcpListener listener;

		public Server(int port) { this.port = port; }

		// The bound port (useful when 0 was asked for).
		public int Port { get; private set; }

		public void Start()
		{
			var l = listener = new TcpListener(IPAddress.Loopback, port);
			l.Start();
			Port = ((IPEndPoint)l.LocalEndpoint).Port;
			Run(() =>
			{
				while (true)
				{
					TcpClient c;
					try { c = l.AcceptTcpClient(); } catch { return; }
					lock (hosts) conns.Add(c);
					Run(() => Serve(c));
				}
			});
		}

		public void Stop()
		{
			listener?.Stop();
			lock (hosts)
			{
				foreach (TcpClient c in conns) c.Close();
				conns.Clear();
				hosts.Clear();
			}
		}

		static void Run(ThreadStart f) { new Thread(f) { IsBackground = true }.Start(); }

		void Serve(TcpClient c)
		{
			Entry me = null;
			try
			{
				string ip = ((IPEndPoint)c.Client.RemoteEndPoint).Address.MapToIPv4().ToString();
				var r = new StreamReader(c.GetStream(), Encoding.UTF8);
				for (string line; (line = r.ReadLine()) != null;)
				{
					string[] f = line.Split('\t');
					string answer = null;
					lock (hosts)
					{
						if (f[0] == "HOST" && f.Length >= 7)
						{
							if (me == null) hosts.Add(me = new Entry { ip = ip });
							me.type = f[1]; me.name = f[2]; me.comment = f[3]; me.port = f[4]; me.limit = f[5]; me.players = f[6];
						}
						else if (f[0] == "LIST" && f.Length >= 2)
						{
							var sb = new StringBuilder();
							foreach (Entry h in hosts)
								if (h.type == f[1]) sb.Append(string.Join("\t", h.ip, h.port, h.players, h.limit, h.name, h.comment)).Append('\n');
							answer = sb.Append("END\n").ToString();
						}
					}
					if (answer != null) c.Client.Send(Encoding.UTF8.GetBytes(answer));
				}
			}
			catch { }
			lock (hosts) { hosts.Remove(me); conns.Remove(c); }
			c.Close();
		}
	}

	public static class Program
	{
		public static void Main(string[] args)
		{
			var server = new Server(args.Length > 0 ? int.Parse(args[0]) : 23466);
			server.Start();
			Console.WriteLine("Master server listening on 127.0.0.1:" + server.Port);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
