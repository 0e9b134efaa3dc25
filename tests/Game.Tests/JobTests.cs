/*
 * Checks the menu, pause, exit, display toggles, camera keys and the scene behaviours, reading
 * state through button texts, the main camera's parent and the list of GUI calls the host records
 * in GUI.Drawn. Names reads private static name lists of GameManager by reflection. ClickGui finds
 * a drawn control by its text and clicks inside it. Each test sets up the scene first and then
 * steps frames or sends keys and clicks before asserting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class JobTests
{
	static string Sp { get { return TestScene.Text("SinglePlayerButtonText"); } }
	static string Mp { get { return TestScene.Text("MultiplayerButtonText"); } }
	static string Exit { get { return TestScene.Text("ExitButtonText"); } }
	static string Parent { get { return Camera.main.transform.parent.name; } }
	/// <summary>
	/// Help counts as shown when a control with the help text was drawn.
	/// </summary>
	static bool HelpShown { get { return GUI.Drawn.Exists(d => d.text == "Mouse Move = Move Wrist"); } }

	/// <summary>
	/// Reads a non-public static string[] field by its name; a wrong name makes GetField return
	/// null and the call throw.
	/// </summary>
	static string[] Names(string list) { return (string[])typeof(GameManager).GetField(list, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null); }

	static void ClickGui(string text)
	{
		Rect r = GUI.Drawn.Find(d => d.text == text).rect;
		// Clicks 5 pixels inside the control's top-left corner, flipping GUI y (from the top) into
		// screen y.
		TestScene.Click(r.x + 5f, Screen.height - r.y - 5f);
	}

	[Fact]
	public void StartShowsTheMenuAndTheArcherWithARandomName()
	{
		TestScene.Start();
		string name = Archery.playerArcher.nameMesh.text;
		// The random name must equal some prefix + suffix pair, cut to 30 characters.
		Assert.Contains(name, from p in Names("prefixNames") from s in Names("suffixNames") select (p + s).Substring(0, Math.Min(30, (p + s).Length)));
		Assert.Equal(name, GUI.Drawn.Find(d => d.kind == "TextField").text);
		Assert.Equal(new[] { "SINGLE PLAYER", "MULTIPLAYER", "EXIT GAME" }, new[] { Sp, Mp, Exit });
		Assert.NotNull(TestScene.Find<GUITexture>("RedButton"));
		Assert.Equal(new Vector3(-26.2f, 0f, -31.2f), Archery.playerArcher.transform.position);
		// One flag at the menu; single player brings the count to two.
		Assert.Single(GameManager.flags);
		Assert.Equal("Observer", Parent);
	}

	[Fact]
	public void SinglePlayerCountsTheFirstHitOnEachTargetAndTheEighthWins()
	{
		TestScene.SinglePlayer();
		List<TargetHit> targets = Host.Components<TargetHit>();
		Assert.Equal(8, targets.Count);
		Assert.Equal(2, GameManager.flags.Count);
		Assert.Same(Archery.playerArcher.cameraPosition, Camera.main.transform.parent);
		Assert.True(HelpShown);
		targets[0].SendMessage("OnCollisionEnter", null);
		// The second collision on the same target is sent to show that only the first hit counts.
		targets[0].SendMessage("OnCollisionEnter", null);
		Assert.Equal(1, GameManager.TargetsHit);
		Assert.Equal("BalloonHit", targets[0].renderer.sharedMaterial.name);
		// Sending to all 8 targets, including the one already hit, brings the count to eight,
		// which ends the game with a win and moves the camera to the close-up anchor.
		foreach (TargetHit t in targets) t.SendMessage("OnCollisionEnter", null);
		Assert.Same(Archery.playerArcher.closeUpCameraPosition, Camera.main.transform.parent);
		Assert.Equal("WINNER!", TestScene.Text("RoundTitle"));
		// After just over 5 seconds the win screen clears and the menu returns.
		TestScene.Seconds(5.1f);
		Assert.Equal("Observer", Parent);
		Assert.Equal("", TestScene.Text("RoundTitle"));
		Assert.Equal("SINGLE PLAYER", Sp);
	}

	[Fact]
	public void EscapePausesResumeKeepsTheHitsResetStartsAgain()
	{
		TestScene.SinglePlayer();
		TargetHit first = Host.Components<TargetHit>()[0];
		first.SendMessage("OnCollisionEnter", null);
		TestScene.Key(KeyCode.Escape);
		Assert.Equal(new[] { "Resume Game", "EXIT MATCH" }, new[] { Sp, Exit });
		Assert.NotNull(TestScene.Find<GUITexture>("ResetButton"));
		TestScene.Click("SinglePlayerButton");
		Assert.False(GameManager.InMenu);
		Assert.Equal(1, GameManager.TargetsHit);
		TestScene.Key(KeyCode.Escape);
		TestScene.Click("ResetButton");
		TestScene.Frames(1);
		Assert.False(GameManager.InMenu);
		Assert.Equal(0, GameManager.TargetsHit);
		// Unity's overloaded == reports a destroyed object as null, so this shows reset destroyed
		// the old balloon and made new ones.
		Assert.True(first == null);
		Assert.All(Host.Components<TargetHit>(), t => Assert.Equal("Balloon", t.renderer.sharedMaterial.name));
	}

	[Fact]
	public void ExitMatchReturnsToTheMenuExitGameQuits()
	{
		TestScene.SinglePlayer();
		TestScene.Key(KeyCode.Escape);
		TestScene.Click("ExitButton");
		TestScene.Frames(1);
		Assert.False(GameManager.playing);
		Assert.Equal(new[] { "SINGLE PLAYER", "EXIT GAME" }, new[] { Sp, Exit });
		Assert.Equal("Observer", Parent);
		// Starting a server first lets the test check that quitting also shuts it down.
		Network.InitializeServer(1, 0, false);
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		// Console output is captured around the click to check the analytics line; finally
		// restores the console even if the click throws.
		Console.SetOut(log);
		try { TestScene.Click("ExitButton"); }
		finally { Console.SetOut(console); }
		Assert.True(Host.QuitRequested);
		Assert.Matches(@"analytics [^\n]* quit ", log.ToString());
		Assert.False(Network.isServer);
	}

	[Fact]
	public void MusicSsaoFullScreenAndHelpToggle()
	{
		TestScene.Start();
		TestScene.Key(KeyCode.M);
		Assert.False(MusicManager.MusicOn);
		ClickGui("Play Music");
		Assert.True(MusicManager.MusicOn);
		Assert.Same(Camera.main.GetComponent<SSAOEffect>(), GameManager.ssao);
		ClickGui("Enable SSAO (goodbye frame rate)");
		Assert.True(GameManager.ssao.enabled);
		GUITexture sp = TestScene.Find<GUITexture>("SinglePlayerButton");
		GUIText label = new GameObject("Label").AddComponent<GUIText>();
		label.pixelOffset = new Vector2(300f, 60f);
		label.gameObject.AddComponent<ResizeGUIText>();
		// At 1280 pixels wide the resizer scales the 300 offset by 1280/1920, giving 200.
		Assert.Equal(200f, label.pixelOffset.x, 3);
		TestScene.Key(KeyCode.F);
		Assert.Equal(1920, Screen.width);
		Assert.Equal(1f, GameManager.wRatio);
		// In full screen the ratio is 1, so the button is 480 wide. Back at 1280 it is 480 × 2/3 =
		// 320, and the label returns to 200.
		Assert.Equal(480f, sp.GetScreenRect().width, 3);
		Assert.Equal(300f, label.pixelOffset.x, 3);
		TestScene.Key(KeyCode.F);
		Assert.Equal(1280, Screen.width);
		Assert.Equal(320f, sp.GetScreenRect().width, 3);
		Assert.Equal(200f, label.pixelOffset.x, 3);
		TestScene.Click("SinglePlayerButton");
		Assert.True(GameManager.playing);
		Assert.True(HelpShown);
		TestScene.Key(KeyCode.H);
		Assert.False(HelpShown);
		TestScene.Key(KeyCode.H);
		Assert.True(HelpShown);
	}

	[Fact]
	public void CameraKeysSwitchViewsAndWhichCameraDrawsTheCloseLayer()
	{
		TestScene.Start();
		Archer p = Archery.playerArcher, e = Archery.enemyArcher;
		e.gameObject.SetActive(true);
		Camera main = Camera.main, close = TestScene.Find<Camera>("Close Camera");
		Transform observer = main.transform.parent;
		// Each entry gives a key, the anchor the main camera should take, and whether the close
		// camera, rather than the main one, draws mask bit 256.
		var views = new (KeyCode, Transform, bool)[] { (KeyCode.I, p.cameraPosition, true), (KeyCode.O, e.cameraPosition, true),
			(KeyCode.P, observer, false), (KeyCode.K, p.closeUpCameraPosition, false), (KeyCode.L, e.closeUpCameraPosition, false) };
		foreach (var (key, anchor, closeDraws) in views)
		{
			TestScene.Key(key);
			Assert.Same(anchor, main.transform.parent);
			// Exactly one of the two cameras has bit 256 in its culling mask for each view.
			Assert.Equal(new[] { !closeDraws, closeDraws }, new[] { (main.cullingMask & 256) != 0, (close.cullingMask & 256) != 0 });
		}
	}

	[Fact]
	public void SceneBehavioursRunWherePlaced()
	{
		TestScene.Start();
		Transform balloon = TestScene.Find<BalloonMovement>("MenuBalloon(Clone)").transform;
		Transform sky = TestScene.Find<RotateAround>("Sky").transform, observer = TestScene.Find<ObserveCameraMovement>("Observer").transform;
		Assert.Null(TestScene.Find<TNAutoCreate>("BalloonSpawner"));
		float observerY = observer.position.y;
		SceneSetup.CreateExplosion(Vector3.zero);
		Explosion boom = TestScene.Find<Explosion>("Explosion(Clone)");
		// By 5.5 seconds the explosion has stopped emitting; 5 seconds later it has been
		// destroyed.
		TestScene.Seconds(5.5f);
		Assert.False(boom.particleSystem.enableEmission);
		TestScene.Seconds(5f);
		Assert.True(boom == null);
		// The menu balloon must have moved or turned from its spawn pose, but only a bob of up to
		// about 0.12 in height and 7.1 degrees of tilt.
		Assert.True(balloon.position != new Vector3(-40f, 3f, -24f) || balloon.rotation != Quaternion.identity);
		Assert.InRange(Math.Abs(balloon.position.y - 3f), 0f, 0.121f);
		Assert.InRange(Quaternion.Angle(Quaternion.identity, balloon.rotation), 0f, 7.1f);
		// After about 10.5 seconds the sky has turned between 10 and 11 degrees.
		Assert.InRange(Quaternion.Angle(Quaternion.identity, sky.rotation), 10f, 11f);
		Assert.InRange(observer.position.y, observerY + 0.5f, 10f);
		Mesh rope = TestScene.Find<MeshFilter>("String").sharedMesh;
		Assert.Equal(27, rope.vertexCount);
		Assert.True(rope.normals[0] == Vector3.right && rope.normals[9] == Vector3.right);
		Transform bow = TestScene.Find<LookParentDirection>("Bow").transform;
		Assert.Equal(-bow.parent.right, bow.forward);
		LeftArmOffset arm = TestScene.Find<LeftArmOffset>("LeftArm");
		arm.offsetAmount = Vector3.up;
		TestScene.Key(KeyCode.I);
		// With an offset of up, the arm's local position becomes (-0.15, 1, 0) once the view
		// changes.
		Assert.Equal(new Vector3(-0.15f, 1f, 0f), arm.transform.localPosition);
		Transform name = Archery.playerArcher.nameMesh.transform;
		// The name's scale follows distance to the camera, lerping from 0.02 to 0.05 over 10
		// units.
		Assert.Equal(Mathf.Lerp(0.02f, 0.05f, Vector3.Distance(name.position, Camera.main.transform.position) / 10f), name.localScale.x, 4);
		Assert.Same(Camera.main.transform, TestScene.Find<Camera>("Close Camera").transform.parent);
		TestScene.Find<TNAutoJoinError>("JoinError").SendMessage("AutoJoinError", "x");
		Assert.Equal("x", TestScene.Find<TextMesh>("JoinError").text);
	}

	[Fact]
	public void MenuTextsFollowTheGameState()
	{
		TestScene.Start();
		GameManager.lookingForMultiplayer = true;
		TestScene.Frames(1);
		Assert.StartsWith("SEARCHING", Mp);
		GameManager.lookingForMultiplayer = false;
		GameManager.hostingMultiplayer = true;
		TestScene.Frames(1);
		Assert.Equal(new[] { "SINGLE PLAYER", "HOSTING MATCH", "EXIT GAME" }, new[] { Sp, Mp, Exit });
		GameManager.playing = GameManager.playingMultiplayer = true;
		TestScene.Frames(1);
		Assert.Equal(new[] { "MATCH STARTED", "EXIT MATCH" }, new[] { Mp, Exit });
		Assert.Null(TestScene.Find<GUITexture>("ResetButton"));
		GameManager.hostingMultiplayer = false;
		TestScene.Frames(1);
		Assert.Equal("MATCH STARTED", Mp);
		GameManager.playingMultiplayer = false;
		TestScene.Frames(1);
		Assert.Equal(new[] { "Resume Game", "MULTIPLAYER" }, new[] { Sp, Mp });
		Assert.NotNull(TestScene.Find<GUITexture>("ResetButton"));
	}

	[Fact]
	public void AClickBetweenButtonsDoesNothing()
	{
		TestScene.Start();
		Rect sp = TestScene.Find<GUITexture>("SinglePlayerButton").GetScreenRect();
		// The click lands 5 pixels outside the button's rect on the y side, so it must neither
		// start a game nor start a search.
		TestScene.Click(sp.x + 10f, sp.y - 5f);
		Assert.True(GameManager.InMenu);
		Assert.False(GameManager.playing || GameManager.lookingForMultiplayer);
	}
}
