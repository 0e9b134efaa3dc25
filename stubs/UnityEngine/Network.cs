// Stand-in for the engine's legacy networking (Network, NetworkView, RPC, MasterServer):
// TCP over loopback; callbacks and RPCs run on the main thread from Network.Poll.
// Host <-> client: frames [int32 length N][N bytes]; the first byte is the kind:
//   'A' accepted: host -> client, first frame of a connection the host takes.
//   'R' refused (host full): host -> client, then the host closes.
//   'D' bye: sent before closing on Disconnect (a close without it is a lost connection).
//   'C' RPC: string name, byte arg count, per arg a tag and value: 'b' byte[] (int32
//       length + bytes), 's' string (int32 length + UTF-8), 'i' int32, 'f' float32.
//   All numbers little-endian.
// Master server: UTF-8 lines, tab-separated. A host keeps one connection open, sending
//   "HOST type name comment listenPort limit players" again on each change.
//   "LIST type" is answered by "ip port players limit name comment" lines, then "END".
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public enum RPCMode { Server, Others, All }
	public enum NetworkConnectionError { NoError, ConnectionFailed, TooManyConnectedPlayers, AlreadyConnectedToAnotherServer, CreateSocketOrThreadFailure }
	public enum NetworkDisconnection { LostConnection, Disconnected }

	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute { }

	public struct NetworkPlayer { internal int id; }

	public class HostData
	{
		public string[] ip;
		public int port, connectedPlayers, playerLimit;
		public string gameName, gameType, comment;
	}

	// One connection: whole writes from any thread, reads on one thread.
	internal class NetLink
	{
		readonly TcpClient tcp;
		readonly Stream stream;
		internal int id;	// client number on the host; 0 on a client

		internal NetLink(TcpClient tcp) { this.tcp = tcp; tcp.NoDelay = true; stream = tcp.GetStream(); }

		internal void Write(byte[] b) { lock (this) try { stream.Write(b, 0, b.Length); } catch { } }

		internal void Send(byte[] body)
		{
			byte[] f = new byte[body.Length + 4];
			BinaryPrimitives.WriteInt32LittleEndian(f, body.Length);
			body.CopyTo(f, 4);
			Write(f);
		}

		internal void Send(char kind) { Send(new[] { (byte)kind }); }

		// One frame, or null once closed.
		internal byte[] Read()
		{
			try
			{
				byte[] h = new byte[4];
				stream.ReadExactly(h, 0, 4);
				int n = BinaryPrimitives.ReadInt32LittleEndian(h);
				if (n < 1 || n > 1 << 26) return null;
				stream.ReadExactly(h = new byte[n], 0, n);
				return h;
			}
			catch { return null; }
		}

		internal void Close() { try { tcp.Close(); } catch { } }
	}

	public static class Network
	{
		public static string natFacilitatorIP = "";
		public static int natFacilitatorPort;
		public static bool isServer { get; private set; }
		public static bool isClient { get; private set; }
		public static bool HavePublicAddress() { return false; }

		static readonly Queue<Action> inbox = new Queue<Action>();
		static int session;	// bumped by Disconnect; older sessions' events are dropped
		static readonly List<NetLink> clients = new List<NetLink>();	// also the lock for the links
		static TcpListener listener;
		static NetLink server;	// a client's link to its host
		static bool connecting;
		static int nextId;
		internal static int maxClients, listenPort;

		internal static int Players { get { lock (clients) return 1 + clients.Count; } }

		// Queues work for the main thread, run if s is still the session or < 0.
		internal static void Post(int s, Action a) { lock (inbox) inbox.Enqueue(() => { if (s < 0 || s == session) a(); }); }

		internal static void Background(ThreadStart f) { new Thread(f) { IsBackground = true }.Start(); }

		// Called by the frame loop on the main thread, before Update.
		internal static void Poll()
		{
			while (true)
			{
				Action a;
				lock (inbox) { if (inbox.Count == 0) return; a = inbox.Dequeue(); }
				a();
			}
		}

		static bool Busy()
		{
			bool busy = isServer || isClient || connecting;
			if (busy) Debug.LogError("Network: already connected");
			return busy;
		}

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (Busy()) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			var l = new TcpListener(IPAddress.Loopback, listenPort);
			try { l.Start(); }
			catch (SocketException e) { Debug.LogError("Network: cannot listen on port " + listenPort + ": " + e.Message); return NetworkConnectionError.CreateSocketOrThreadFailure; }
			listener = l;
			maxClients = connections;
			Network.listenPort = ((IPEndPoint)l.LocalEndpoint).Port;
			isServer = true;
			int s = session;
			Background(() =>
			{
				while (true)
				{
					NetLink p;
					try { p = new NetLink(l.AcceptTcpClient()); } catch { return; }
					lock (clients)
					{
						if (s != session || clients.Count >= maxClients) { p.Send('R'); p.Close(); continue; }
						p.id = ++nextId;
						p.Send('A');
						clients.Add(p);
					}
					Post(s, () => { MasterServer.Update(); Host.Broadcast("OnPlayerConnected", new NetworkPlayer { id = p.id }); });
					Background(() => ReadLoop(p, s));
				}
			});
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(HostData host)
		{
			var error = NetworkConnectionError.AlreadyConnectedToAnotherServer;
			if (Busy()) { Post(session, () => Host.Broadcast("OnFailedToConnect", error)); return error; }
			connecting = true;
			int s = session, port = host.port;
			string ip = host.ip[0];
			Background(() =>
			{
				NetLink p;
				try { p = new NetLink(new TcpClient(ip, port)); }
				catch { Post(s, () => Failed(NetworkConnectionError.ConnectionFailed)); return; }
				lock (clients)
				{
					if (s != session) { p.Close(); return; }
					server = p;
				}
				ReadLoop(p, s);
			});
			return NetworkConnectionError.NoError;
		}

		static void ReadLoop(NetLink p, int s)
		{
			var why = NetworkDisconnection.LostConnection;
			for (byte[] f = p.Read(); f != null; f = p.Read())
			{
				byte[] call = f;
				if (f[0] == 'C') Post(s, () => Invoke(call));
				if (f[0] == 'A') Post(s, () => { connecting = false; isClient = true; Host.Broadcast("OnConnectedToServer", null); });
				if (f[0] == 'R') { p.Close(); Post(s, () => Failed(NetworkConnectionError.TooManyConnectedPlayers)); return; }
				if (f[0] == 'D') { why = NetworkDisconnection.Disconnected; break; }
			}
			p.Close();
			if (p.id > 0)
			{
				lock (clients) clients.Remove(p);
				Post(s, () => { MasterServer.Update(); Host.Broadcast("OnPlayerDisconnected", new NetworkPlayer { id = p.id }); });
			}
			else Post(s, () =>
			{
				if (connecting) Failed(NetworkConnectionError.ConnectionFailed);	// closed before 'A'
				if (!isClient) return;
				lock (clients) server = null;
				Host.Broadcast("OnDisconnectedFromServer", why);	// isClient still true here
				isClient = false;
			});
		}

		static void Failed(NetworkConnectionError error)
		{
			if (!connecting) return;
			lock (clients) { server?.Close(); server = null; }
			connecting = false;
			Host.Broadcast("OnFailedToConnect", error);
		}

		// Closes everything; no local callbacks.
		public static void Disconnect(int timeout = 200)
		{
			MasterServer.Unregister();
			lock (clients)
			{
				session++;
				listener?.Stop();
				if (server != null) clients.Add(server);
				foreach (NetLink p in clients) { p.Send('D'); p.Close(); }
				clients.Clear();
				listener = null;
				server = null;
			}
			isServer = isClient = connecting = false;
		}

		// To the clients on the host, to the host on a client.
		internal static void Send(byte[] body)
		{
			NetLink[] to;
			lock (clients) to = isServer ? clients.ToArray() : isClient && server != null ? new[] { server } : new NetLink[0];
			foreach (NetLink p in to) p.Send(body);
		}

		internal static byte[] Pack(string name, object[] args)
		{
			var m = new MemoryStream();
			var w = new BinaryWriter(m);
			w.Write((byte)'C');
			Str(w, name);
			w.Write((byte)args.Length);
			foreach (object a in args)
				if (a is byte[] b) { w.Write((byte)'b'); w.Write(b.Length); w.Write(b); }
				else if (a is string t) { w.Write((byte)'s'); Str(w, t); }
				else if (a is int i) { w.Write((byte)'i'); w.Write(i); }
				else if (a is float x) { w.Write((byte)'f'); w.Write(x); }
				else { Debug.LogError("RPC " + name + ": bad argument " + a); return null; }
			return m.ToArray();
		}

		static void Str(BinaryWriter w, string t) { byte[] b = Encoding.UTF8.GetBytes(t); w.Write(b.Length); w.Write(b); }

		static string Str(BinaryReader r) { return Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32())); }

		// Runs an RPC on the behaviours of the first NetworkView's object.
		static void Invoke(byte[] body)
		{
			string name;
			object[] args;
			try
			{
				var r = new BinaryReader(new MemoryStream(body, 1, body.Length - 1));
				name = Str(r);
				args = new object[r.ReadByte()];
				for (int i = 0; i < args.Length; i++)
				{
					byte tag = r.ReadByte();
					args[i] = tag == 'b' ? r.ReadBytes(r.ReadInt32()) : tag == 's' ? Str(r) : tag == 'i' ? (object)r.ReadInt32()
						: tag == 'f' ? r.ReadSingle() : throw new InvalidDataException();
				}
			}
			catch { Debug.LogError("Network: bad RPC frame"); return; }
			GameObject target = null;
			foreach (NetworkView v in Host.Components<NetworkView>()) { target = v.gameObject; break; }
			bool found = false;
			foreach (Component b in target == null ? new Component[0] : target.components.ToArray())
			{
				if (!(b is MonoBehaviour)) continue;
				foreach (MethodInfo mi in b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (mi.Name != name || !mi.IsDefined(typeof(RPC), true) || mi.GetParameters().Length != args.Length) continue;
					found = true;
					try { mi.Invoke(b, args); } catch (Exception e) { Debug.LogError((e.InnerException ?? e).ToString()); }
					break;
				}
			}
			if (!found) Debug.LogError("RPC " + name + ": no such [RPC] method");
		}
	}

	public class NetworkView : Behaviour
	{
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			byte[] body = Network.Pack(name, args ?? new object[0]);
			if (body != null) Network.Send(body);	// any mode goes to the peer(s); the game only uses Others
		}
	}

	public static class MasterServer
	{
		public static string ipAddress = "127.0.0.1";
		public static int port = 23466;
		static HostData[] hosts = new HostData[0];
		static int listGen;
		static NetLink entry;	// this host's master server link, while its server runs
		static string hello;
		static volatile bool warned;

		public static void RegisterHost(string gameType, string gameName, string comment = "")
		{
			if (!Network.isServer) { Debug.LogError("MasterServer: no server to register"); return; }
			Unregister();
			hello = "HOST\t" + F(gameType) + "\t" + F(gameName) + "\t" + F(comment) + "\t" + Network.listenPort + "\t" + (Network.maxClients + 1) + "\t";
			string ip = ipAddress, h = hello;
			int p = port;
			Network.Background(() =>
			{
				try
				{
					var c = new TcpClient(ip, p);
					Network.Post(-1, () => { if (!ReferenceEquals(hello, h)) c.Close(); else { entry = new NetLink(c); Update(); } });
				}
				catch { Unreachable(ip, p); }
			});
		}

		// Sends this host's line with the current player count.
		internal static void Update() { entry?.Write(Encoding.UTF8.GetBytes(hello + Network.Players + "\n")); }

		internal static void Unregister() { entry?.Close(); entry = null; hello = null; }

		public static void ClearHostList() { listGen++; hosts = new HostData[0]; }

		public static HostData[] PollHostList() { return hosts; }

		public static void RequestHostList(string gameType)
		{
			int g = listGen, p = port;
			string ip = ipAddress;
			Network.Background(() =>
			{
				var list = new List<HostData>();
				try
				{
					using (var c = new TcpClient(ip, p))
					{
						c.Client.Send(Encoding.UTF8.GetBytes("LIST\t" + F(gameType) + "\n"));
						var r = new StreamReader(c.GetStream());
						string line;
						while ((line = r.ReadLine()) != null && line != "END")
						{
							string[] f = line.Split('\t');
							list.Add(new HostData { ip = new[] { f[0] }, port = int.Parse(f[1]), connectedPlayers = int.Parse(f[2]),
								playerLimit = int.Parse(f[3]), gameName = f[4], comment = f[5], gameType = gameType });
						}
					}
				}
				catch { Unreachable(ip, p); return; }
				warned = false;
				Network.Post(-1, () => { if (g == listGen) hosts = list.ToArray(); });
			});
		}

		static void Unreachable(string ip, int p)
		{
			if (!warned) Network.Post(-1, () => Debug.Log("MasterServer: cannot reach " + ip + ":" + p));
			warned = true;
		}

		static string F(string t) { return (t ?? "").Replace('\t', ' ').Replace('\n', ' '); }
	}
}
