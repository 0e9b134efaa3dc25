// Test helper: builds the start's scene afresh and steps frames with a fixed time step.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestScene
{
	public const float Frame = 1f / 60f;

	// Engine and game state back to a new start, then level 0 built and level 1 loaded.
	public static void Start()
	{
		Host.Reset();
		GameManager.InMenu = true;
		GameManager.FullScreen = GameManager.playing = GameManager.playingMultiplayer = false;
		GameManager.lookingForMultiplayer = GameManager.hostingMultiplayer = GameManager.canControl = false;
		GameManager.wonLast = GameManager.startRound = GameManager.roundEnded = false;
		GameManager.multiplayerRound = GameManager.multiplayerRoundsWon = GameManager.TargetsHit = 0;
		GameManager.enemyName = "";
		GameManager.showControls = true;
		GameManager.ssao = null;
		GameManager.arrows.Clear();
		GameManager.flags.Clear();
		foreach (FieldInfo f in typeof(JointHinge).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			f.SetValue(null, false);
		((List<GUITexture>)typeof(GUIManager).GetField("guiTexturesToCheck", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
		Scenes.Register("127.0.0.1");
		Host.LoadLevel(0);
		Frames(5);
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++) Host.Step(Frame);
	}

	public static void Seconds(float s) { Frames(Mathf.RoundToInt(s / Frame)); }

	public static void Key(KeyCode key)
	{
		Input.Press(key);
		Frames(1);
		Input.Release(key);
		Frames(1);
	}

	// A left click at a point in the mouse's pixels, origin bottom left.
	public static void Click(float x, float y)
	{
		Input.Point(x, y);
		Key(KeyCode.Mouse0);
	}

	public static void Click(string objectName) { Click(Find<GUITexture>(objectName).GetScreenRect()); }

	public static void Click(Rect r) { Click(r.x + r.width / 2f, r.y + r.height / 2f); }

	public static T Find<T>(string objectName) where T : Component
	{
		foreach (T c in Host.Components<T>())
			if (c.name == objectName) return c;
		return null;
	}

	public static string Text(string objectName) { return Find<GUIText>(objectName).text; }

	// Single player started from the menu, as a player would.
	public static void SinglePlayer()
	{
		Start();
		Click("SinglePlayerButton");
	}

	// Holds the left button until the player's archer holds an arrow.
	public static Archer TakeArrow()
	{
		Input.Press(KeyCode.Mouse0);
		for (int i = 0; i < 600 && Archery.playerArcher.arrowStage != 3; i++) Frames(1);
		return Archery.playerArcher;
	}

	// Lifts the held arrow to the bow (Q + mouse up), notches it and draws it over the given moves.
	public static void NotchAndDraw(int drawMoves)
	{
		Input.Press(KeyCode.Q);
		Input.Move(0f, -4f);
		Frames(1);
		Input.Release(KeyCode.Q);
		Frames(3);
		Input.Press(KeyCode.Mouse1);
		for (int i = 0; i < drawMoves; i++) { Input.Move(0f, -1f); Frames(1); }
		Frames(1);
	}
}
