/*
 * Drives the player archer through a scene rig, feeding simulated mouse and key input and stepping
 * frames, then checks the archer's state, the arrow and the scene. Every test starts from
 * TestScene.Start or TestScene.SinglePlayer. The tests read static game state through Archery and
 * GameManager. They cover the grab stages, firing in a networked match with the bytes read back
 * off a loopback socket, dropping an undrawn arrow, grabs blocked by the GUI, hitting the enemy
 * archer, and the colour and name controls.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class ArcherTests
{
	[Fact]
	public void LeftButtonReachesGrabsAndHoldsAnArrow()
	{
		TestScene.SinglePlayer();
		Archer a = Archery.playerArcher;
		JointHinge hand = TestScene.Find<JointHinge>("RightHand");
		Input.Press(KeyCode.Mouse0);
		TestScene.Frames(1);
		Assert.Equal(1, a.arrowStage);
		Input.Release(KeyCode.Mouse0);
		TestScene.Frames(1);
		Assert.Equal(0, a.arrowStage);
		Input.Press(KeyCode.Mouse0);
		// Polls frame by frame until stage 2, bounded at 600 frames, so a stuck grab fails the
		// next assert instead of hanging.
		for (int i = 0; i < 600 && a.arrowStage < 2; i++) TestScene.Frames(1);
		Assert.Equal(2, a.arrowStage);
		Assert.Equal(new Vector2(-39f, -19f), new Vector2(hand.currentAngle, hand.currentXAngle));
		Assert.True(a.hasArrow);
		Arrow arrow = a.currentArrow;
		// A grabbed arrow is held by joining its rigidbody to the hand's joint.
		Assert.Same(arrow.rigidbody, a.handJoint.connectedBody);
		for (int i = 0; i < 600 && a.arrowStage < 3; i++) TestScene.Frames(1);
		Assert.Equal(3, a.arrowStage);
		Assert.Same(arrow, a.currentArrow);
	}

	[Fact]
	public void ArrowFiredInAMatchIsSentAndFliesAtThatPoseOnTheOtherSide()
	{
		TestScene.Start();
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		// The test's own listener on a free loopback port plays the server the game connects to as
		// a client.
		Network.Connect(new HostData { ip = new[] { "127.0.0.1" }, port = ((IPEndPoint)listener.LocalEndpoint).Port });
		using (TcpClient peer = listener.AcceptTcpClient())
		{
			listener.Stop();
			Stream s = peer.GetStream();
			s.ReadTimeout = 5000;
			// A frame is an int32 length, little-endian, then the body, so 1,0,0,0 followed by 'A'
			// is a one-byte frame.
			s.Write(new byte[] { 1, 0, 0, 0, (byte)'A' });
			for (int i = 0; i < 300 && !Network.isClient; i++) TestScene.Frames(1);
			// These flags are set only after the connection is up, so that releasing the arrow
			// goes down the networked fire path.
			GameManager.playingMultiplayer = GameManager.canControl = true;
			Archer a = TestScene.TakeArrow();
			TestScene.NotchAndDraw(6);
			Transform t = a.currentArrow.transform;
			Vector3 pos = t.position, forward = t.forward;
			Quaternion rotation = t.rotation;
			// The pose and power are captured before release, so the sent packet can be compared
			// with what the archer held.
			float power = a.arrowStrength;
			Input.Release(KeyCode.Mouse0);
			TestScene.Frames(1);
			// Frames: int32 length, 'C', "RPCR" (int32 + bytes), arg count, 'b', int32 length, the packet.
			BinaryReader r = new BinaryReader(s);
			byte[] packet;
			// Skipping 15 bytes drops the 'C' tag (1), the "RPCR" name with its length (4+4), the
			// argument count (1), the 'b' tag (1) and the array length (4). Packets of other types
			// are skipped until a fire-arrow packet arrives.
			do packet = r.ReadBytes(r.ReadInt32())[15..]; while (packet[0] != NetworkGame.PacketType_FireArrow);
			// 45 bytes are one type byte plus 11 floats: position at 0 to 2, rotation at 3 to 6,
			// power at 7 and forward at 8 to 10, read by f from offset 1 + 4i.
			Assert.Equal(45, packet.Length);
			Func<int, float> f = i => BitConverter.ToSingle(packet, 1 + 4 * i);
			Assert.True(Vector3.Distance(pos, new Vector3(f(0), f(1), f(2))) < 0.05f);
			Assert.InRange(Quaternion.Angle(rotation, new Quaternion(f(3), f(4), f(5), f(6))), 0f, 3f);
			Assert.Equal(power, f(7));
			Assert.True(Vector3.Distance(forward, new Vector3(f(8), f(9), f(10))) < 0.05f);
			// Setting the enemy to green lets the tint check below tell the enemy's arrow from the
			// player's.
			Archery.enemyArcher.SetColour(Color.green);
			// The player's arrow flies off first: two arrows that meet stick into each other, a parent loop.
			TestScene.Seconds(1f);
			// Feeds the captured packet back in as if the peer had sent it. RPCR dispatches on a
			// later frame, so frames are stepped before looking for the arrow.
			TestScene.Find<NetworkManager>("NetworkManager").RPCR(packet);
			TestScene.Frames(3);
			Arrow enemy = TestScene.Find<Arrow>("EnemyArrow(Clone)");
			Assert.Same(Archery.enemyArcher, enemy.owningArcher);
			Assert.Equal(new Color(0f, 1f, 0f, 0.8f), enemy.GetComponentInChildren<TrailRenderer>().materials[0].GetColor("_TintColor"));
			Assert.True(Vector3.Distance(pos, enemy.transform.position) < 1.5f);
			// The speed along the fired direction must be at least 0.9 × 50 × power and no more
			// than 51.
			Assert.InRange(Vector3.Dot(enemy.rigidbody.velocity, forward), 0.9f * 50f * power, 51f);
		}
	}

	[Fact]
	public void ArrowLetGoUndrawnDropsNearTheArcher()
	{
		TestScene.SinglePlayer();
		Archer a = TestScene.TakeArrow();
		Arrow arrow = a.currentArrow;
		Input.Release(KeyCode.Mouse0);
		TestScene.Seconds(2f);
		// An arrow let go without drawing has zero strength; it lands on the ground within 2 units
		// and counts no target.
		Assert.Equal(0f, a.arrowStrength);
		Assert.False(a.hasArrow);
		Assert.Equal("Ground", arrow.transform.parent.name);
		Assert.True(Vector3.Distance(a.transform.position, arrow.transform.position) < 2f);
		Assert.Equal(0, GameManager.TargetsHit);
	}

	[Fact]
	public void NoGrabWhileTheCursorIsOverAGuiTexture()
	{
		TestScene.SinglePlayer();
		TestScene.Frames(1);
		Rect logo = TestScene.Find<GUITexture>("Logo").GetScreenRect();
		// Points 10 pixels inside the logo's rect, so the press starts over a GUI texture.
		Input.Point(logo.x + 10f, logo.y + 10f);
		Input.Press(KeyCode.Mouse0);
		TestScene.Frames(10);
		Assert.Equal(0, Archery.playerArcher.arrowStage);
		// Moving off the logo with the button still held lets the grab begin on the next frame.
		Input.Point(640f, 360f);
		TestScene.Frames(1);
		Assert.Equal(1, Archery.playerArcher.arrowStage);
	}

	[Fact]
	public void ArrowStrikingTheEnemyArcherWinsTheRoundOnce()
	{
		TestScene.Start();
		GameManager.playing = GameManager.playingMultiplayer = GameManager.canControl = true;
		GameManager.InMenu = false;
		Archery.enemyArcher.gameObject.SetActive(true);
		// The player starts at (-26.2, 0, -31.2), so this places the enemy about 12 units straight
		// down +z.
		Archery.enemyArcher.transform.position = new Vector3(-26.5f, 0f, -19f);
		TestScene.TakeArrow();
		TestScene.NotchAndDraw(6);
		Input.Release(KeyCode.Mouse0);
		TestScene.Seconds(1.5f);
		Assert.Equal(1, GameManager.multiplayerRound);
		Assert.Equal(1, GameManager.multiplayerRoundsWon);
		Assert.Equal("You won the round!", TestScene.Text("RoundTitle"));
		Assert.NotNull(TestScene.Find<Explosion>("Explosion(Clone)"));
	}

	[Fact]
	public void ColourButtonsAndNameBoxChangeThePlayerArcher()
	{
		TestScene.Start();
		Archer a = Archery.playerArcher;
		TestScene.Click("BlueButton");
		Assert.Equal(Color.blue, a.archerColour);
		foreach (Renderer r in a.colouredRenderers) Assert.Equal(Color.blue, r.sharedMaterial.color);
		GUIDrawn box = GUI.Drawn.Find(d => d.kind == "TextField");
		// GUI rects count y from the top, so y is flipped to screen coordinates to click 10 pixels
		// inside the text field.
		TestScene.Click(box.rect.x + 10f, Screen.height - box.rect.y - 10f);
		// Forty backspaces clear any generated name, which is at most 30 characters long.
		Input.Type(new string('\b', 40) + "Robin");
		TestScene.Frames(1);
		Assert.Equal("Robin", a.nameMesh.text);
		Input.Type(new string('x', 40));
		TestScene.Frames(1);
		// Names are capped at 30 characters: "Robin" (5) plus 25 of the 40 typed x's.
		Assert.Equal("Robin" + new string('x', 25), a.nameMesh.text);
		TestScene.Click("SinglePlayerButton");
		Arrow arrow = TestScene.TakeArrow().currentArrow;
		Assert.Equal(new Color(0f, 0f, 1f, 0.8f), arrow.GetComponentInChildren<TrailRenderer>().materials[0].GetColor("_TintColor"));
	}
}
