/*
 * Tests multiplayer over real loopback TCP. The game runs in the scene, a MasterServerStub.Server
 * lists hosts, and Peer speaks the length-framed "RPCR" protocol as the other game. Run and Until
 * step frames with short sleeps, so the socket threads get time between frames. The tests cover
 * hosting when no host is listed, the client's side of the layout, skipping a host that refuses,
 * round results sent both ways, and the round-end screens. Each test disconnects in finally, so
 * the next test starts without a live connection.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class MultiplayerTests
{
	/// <summary>
	/// The port the game hosts on after HostServer, as the rounds test connects here directly.
	/// </summary>
	const int GamePort = 23465;

	// A plain peer on the stand-in network: frames [int32 length][body], RPCs "RPCR" with one byte[].
	class Peer : IDisposable
	{
		readonly TcpClient tcp;
		readonly BinaryReader r;

		public Peer(int port)
		{
			tcp = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 3000 };
			r = new BinaryReader(tcp.GetStream());
			// The game greets every connection with a one-byte 'A' frame before anything else.
			Assert.Equal((byte)'A', Frame()[0]);
		}

		byte[] Frame() { return r.ReadBytes(r.ReadInt32()); }

		public void Send(byte type, params byte[] payload)
		{
			var m = new MemoryStream();
			var w = new BinaryWriter(m);
			// The length is written as 0 and patched once the frame is complete.
			w.Write(0);
			w.Write((byte)'C');
			w.Write(4);
			w.Write(Encoding.UTF8.GetBytes("RPCR"));
			w.Write((byte)1);
			w.Write((byte)'b');
			// The array length counts the type byte as well as the payload.
			w.Write(payload.Length + 1);
			w.Write(type);
			w.Write(payload);
			byte[] f = m.ToArray();
			// The frame length excludes its own 4 bytes. A 3-byte payload gives a 19-byte body: 1
			// + 4 + 4 + 1 + 1 + 4 + 1 + 3.
			BitConverter.GetBytes(f.Length - 4).CopyTo(f, 0);
			tcp.GetStream().Write(f);
		}

		// The next packet the game sent: type byte, then payload.
		public byte[] Receive()
		{
			var f = new BinaryReader(new MemoryStream(Frame()));
			Assert.Equal((byte)'C', f.ReadByte());
			Assert.Equal("RPCR", Encoding.UTF8.GetString(f.ReadBytes(f.ReadInt32())));
			// Skips the argument count and the 'b' tag.
			f.ReadBytes(2);
			return f.ReadBytes(f.ReadInt32());
		}

		public void Dispose() { tcp.Close(); }
	}

	// Frames in step with real time, so the network threads keep up.
	static void Run(float seconds)
	{
		// One frame per 1/60 second asked for: 3.5 seconds is 210 frames, each after a 1 ms sleep.
		for (int i = 0; i < seconds * 60f; i++) { Thread.Sleep(1); TestScene.Frames(1); }
	}

	static void Until(Func<bool> done)
	{
		for (int i = 0; i < 300 && !done(); i++) { Thread.Sleep(2); TestScene.Frames(1); }
		// Gives up after 300 polls and fails through this assert instead of looping forever.
		Assert.True(done());
	}

	// The master server's first listed host line, or null.
	static string Listed(int port)
	{
		using (var c = new TcpClient("127.0.0.1", port))
		{
			c.Client.Send(Encoding.UTF8.GetBytes("LIST\t1\n"));
			string line = new StreamReader(c.GetStream()).ReadLine();
			// The master answers "END" when no host is listed.
			return line == "END" ? null : line;
		}
	}

	static MasterServerStub.Server StartMaster()
	{
		TestScene.Start();
		// Port 0 takes a free port, and MasterServer.port points the game at it; callers must Stop
		// the server.
		var ms = new MasterServerStub.Server(0);
		ms.Start();
		MasterServer.port = ms.Port;
		return ms;
	}

	static float F(byte[] b, int at) { return BitConverter.ToSingle(b, at); }

	static byte[] Floats(params float[] v)
	{
		byte[] b = new byte[v.Length * 4];
		for (int i = 0; i < v.Length; i++) BitConverter.GetBytes(v[i]).CopyTo(b, i * 4);
		return b;
	}

	[Fact]
	public void HostsWhenNoneListedAndAJoiningPeerGetsNameLayoutColourAndRoundOne()
	{
		var ms = StartMaster();
		try
		{
			TestScene.Click("MultiplayerButton");
			Run(3.5f);
			Assert.Equal("HOSTING MATCH", TestScene.Text("MultiplayerButtonText"));
			Until(() => Listed(ms.Port) != null);
			// The second tab-separated field of a listed host line is the port the peer connects
			// to.
			using (var peer = new Peer(int.Parse(Listed(ms.Port).Split('\t')[1])))
			{
				peer.Send(PacketType.ClientArcherName, Encoding.UTF8.GetBytes("Peer"));
				peer.Send(PacketType.SetArcherColour, Floats(0.1f, 0.2f, 0.3f, 1f));
				// Waits for the colour packet to be applied. The exact float compare holds because
				// the same float value is sent and stored.
				Until(() => Archery.enemyArcher.archerColour.b == 0.3f);
				byte[] name = peer.Receive(), layout = peer.Receive(), colour = peer.Receive();
				Assert.Equal(PacketType.ServerArcherName, name[0]);
				Assert.Equal(GameManager.archerName, Encoding.UTF8.GetString(name, 1, name.Length - 1));
				Assert.Equal(PacketType.ArcherDistance, layout[0]);
				// The layout packet is a type byte plus three floats: distance, server x and
				// client x.
				Assert.Equal(13, layout.Length);
				float d = F(layout, 1), serverX = F(layout, 5), clientX = F(layout, 9);
				// The host stands at (serverX − 5, 0, −d/2) and the client at (clientX − 5, 0,
				// +d/2).
				Assert.Equal(new Vector3(serverX - 5f, 0f, -d / 2f), Archery.playerArcher.transform.position);
				Assert.Equal(new Vector3(clientX - 5f, 0f, d / 2f), Archery.enemyArcher.transform.position);
				Assert.Equal(PacketType.SetArcherColour, colour[0]);
				Color own = Archery.playerArcher.archerColour;
				Assert.Equal(own, new Color(F(colour, 1), F(colour, 5), F(colour, 9), F(colour, 13)));
				Assert.Equal("Peer", Archery.enemyArcher.nameMesh.text);
				Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 1f), Archery.enemyArcher.archerColour);
				TestScene.Frames(2);
				Assert.Equal("Round 1", TestScene.Text("RoundTitle"));
				Assert.Equal("MATCH STARTED", MenuButtons.menuButtons.mpText[0].text);
			}
		}
		finally { ms.Stop(); Network.Disconnect(); }
	}

	[Fact]
	public void ClientPlacesTheArchersFromTheHostsLayout()
	{
		TestScene.Start();
		try
		{
			byte[] p = new byte[13];
			p[0] = PacketType.ArcherDistance;
			// With distance 20, server x 2 and client x 7, the client places itself at (7 − 5, 0,
			// 10) = (2, 0, 10), turned 180 degrees, and the host at (2 − 5, 0, −10) = (−3, 0,
			// −10).
			Floats(20f, 2f, 7f).CopyTo(p, 1);
			TestScene.Find<NetworkManager>("NetworkManager").RPCR(p);
			TestScene.Frames(1);
			Assert.Equal(new Vector3(2f, 0f, 10f), Archery.playerArcher.transform.position);
			Assert.Equal(Quaternion.Euler(0f, 180f, 0f), Archery.playerArcher.transform.rotation);
			Assert.Equal(new Vector3(-3f, 0f, -10f), Archery.enemyArcher.transform.position);
			Assert.Equal(Quaternion.identity, Archery.enemyArcher.transform.rotation);
		}
		finally { Network.Disconnect(); }
	}

	[Fact]
	public void RefusingHostIsSkippedAndTheSearchEndsInHosting()
	{
		var ms = StartMaster();
		var fake = new TcpListener(IPAddress.Loopback, 0);
		fake.Start();
		var entry = new TcpClient("127.0.0.1", ms.Port);
		try
		{
			int port = ((IPEndPoint)fake.LocalEndpoint).Port;
			// Registers a listing whose port points at a listener that never runs a game.
			entry.Client.Send(Encoding.UTF8.GetBytes("HOST\t1\tPA\t\t" + port + "\t2\t1\n"));
			Assert.True(SpinWait.SpinUntil(() => Listed(ms.Port) != null, 3000));
			TestScene.Click("MultiplayerButton");
			Until(() => MasterServer.PollHostList().Length > 0);
			Run(3.2f);
			Assert.True(SpinWait.SpinUntil(fake.Pending, 3000));
			Assert.False(GameManager.hostingMultiplayer);
			// The fake host answers with a one-byte 'R' frame. The search then resumes and ends in
			// hosting.
			using (TcpClient c = fake.AcceptTcpClient()) c.GetStream().Write(new byte[] { 1, 0, 0, 0, (byte)'R' });
			Until(() => GameManager.lookingForMultiplayer);
			Run(0.6f);
			Assert.True(Network.isServer);
			Assert.True(GameManager.hostingMultiplayer);
			Assert.Equal("HOSTING MATCH", TestScene.Text("MultiplayerButtonText"));
		}
		finally { entry.Close(); fake.Stop(); ms.Stop(); Network.Disconnect(); }
	}

	[Fact]
	public void RoundsWonAndLostReachTheOtherSide()
	{
		TestScene.Start();
		try
		{
			TestScene.Find<NetworkManager>("NetworkManager").HostServer();
			using (var peer = new Peer(GamePort))
			{
				GameManager.ArcherHit(Archery.enemyArcher);
				// Hitting the enemy archer sends ClientLostRound to the peer.
				Assert.Equal(PacketType.ClientLostRound, peer.Receive()[0]);
				TestScene.Frames(1);
				Assert.Equal("You won the round!", TestScene.Text("RoundTitle"));
				Assert.Equal(Archery.enemyArcher.transform.position, Host.Components<Explosion>()[0].transform.position);
				peer.Send(PacketType.ClientLostRound);
				Until(() => GameManager.multiplayerRound == 2);
				Assert.Equal("You got blown up!", TestScene.Text("RoundTitle"));
				Assert.Equal(Archery.playerArcher.transform.position, Host.Components<Explosion>()[1].transform.position);
				peer.Send(PacketType.ClientWonRound);
				// After the peer's ClientWonRound the game is in round 3 with 2 rounds won, and
				// three explosions exist.
				Until(() => GameManager.multiplayerRound == 3);
				Assert.Equal(2, GameManager.multiplayerRoundsWon);
				Assert.Equal("You won the match!", TestScene.Text("RoundTitle"));
				Assert.Equal(3, Host.Components<Explosion>().Count);
			}
		}
		finally { Network.Disconnect(); }
	}

	[Theory]
	[InlineData(1, 1, true, "You won the round!", false)]
	[InlineData(1, 0, false, "You got blown up!", false)]
	[InlineData(2, 2, true, "You won the match!", true)]
	[InlineData(2, 0, false, "You lost the match!", true)]
	public void RoundEndShowsItsTextsThenGoesOnOrBackToTheMenu(int round, int won, bool win, string title, bool toMenu)
	{
		TestScene.Start();
		try
		{
			GameManager.playing = GameManager.playingMultiplayer = true;
			GameManager.InMenu = false;
			GameManager.multiplayerRound = round;
			GameManager.multiplayerRoundsWon = won;
			GameManager.wonLast = win;
			GameManager.roundEnded = true;
			TestScene.Frames(1);
			Assert.Equal(title, TestScene.Text("RoundTitle"));
			TestScene.Seconds(6.1f);
			Assert.Equal(toMenu, GameManager.InMenu);
			Assert.Equal(toMenu ? "" : "Round 2", TestScene.Text("RoundTitle"));
		}
		finally { Network.Disconnect(); }
	}
}
