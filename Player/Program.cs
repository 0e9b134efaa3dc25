// The start: does the engine player's part. Registers the two levels, builds level 0 and runs
// frames in real time, about 60 a second, taking keys and mouse as commands on stdin, one a frame.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs the game loop on the main thread while a background thread reads stdin; the two threads
/// share only the commands queue, which is locked on itself, and the inputEnded flag.
/// </summary>
public static class Program
{
	static Queue<string> commands = new Queue<string>();
	static bool inputEnded;
	/// <summary>
	/// Keys pressed by key and click. They are released at the top of the next frame, before any
	/// new command, so each such press is seen by exactly one Host.Step.
	/// </summary>
	static List<KeyCode> release = new List<KeyCode>();

	public static void Main(string[] args)
	{
		// The master server address comes from the first argument and defaults to loopback.
		Scenes.Register(args.Length > 0 ? args[0] : "127.0.0.1");
		Host.LoadLevel(0);
		new Thread(ReadInput) { IsBackground = true }.Start();
		Stopwatch clock = Stopwatch.StartNew();
		for (long frame = 1; !Host.QuitRequested; frame++)
		{
			foreach (KeyCode k in release) Input.Release(k);
			release.Clear();
			string line = null;
			lock (commands)
			{
				// At most one command is applied per frame. Once stdin has closed and the queue
				// has drained, a quit is made up so the loop ends.
				if (commands.Count > 0) line = commands.Dequeue();
				else if (inputEnded) line = "quit";
			}
			if (line != null) Apply(line);
			Host.Step(1f / 60f);
			// Frames keep to an absolute schedule: frame n should end at n*1000/60 ms, so frame 3
			// ends at 50 ms. If the clock reads 42 the loop sleeps 8; a late frame sleeps not at
			// all, so later frames catch up instead of drifting.
			long wait = frame * 1000 / 60 - clock.ElapsedMilliseconds;
			if (wait > 0) Thread.Sleep((int)wait);
		}
	}

	static void ReadInput()
	{
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (!line.StartsWith("wait "))
			{
				lock (commands) commands.Enqueue(line);
				continue;
			}
			// A wait line first blocks until every earlier command has been dequeued, then stops
			// reading for the given seconds, so the pause starts only after those commands have
			// reached the loop.
			while (true) { lock (commands) if (commands.Count == 0) break; Thread.Sleep(5); }
			Thread.Sleep((int)(Number(line.Substring(5)) * 1000f));
		}
		inputEnded = true;
	}

	/// <summary>
	/// Parses with the invariant culture, so 0.5 reads the same in any locale.
	/// </summary>
	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static KeyCode Key(string name)
	{
		KeyCode key;
		// Matching ignores case. For an unknown name the error is printed and key keeps the enum's
		// default value, which is still pressed or released.
		if (!Enum.TryParse(name, true, out key)) Console.WriteLine("unknown key: " + name);
		return key;
	}

	public static void Apply(string line)
	{
		string[] w = line.Split(' ');
		switch (w[0])
		{
			case "key":
				KeyCode k = Key(w[1]);
				Input.Press(k);
				// Backspace is also typed as a character, so text fields see the deletion.
				if (k == KeyCode.Backspace) Input.Type("\b");
				release.Add(k);
				break;
			case "down": Input.Press(Key(w[1])); break;
			case "up": Input.Release(Key(w[1])); break;
			case "move": Input.Move(Number(w[1]), Number(w[2])); break;
			case "click":
				Input.Point(Number(w[1]), Number(w[2]));
				Input.Press(KeyCode.Mouse0);
				release.Add(KeyCode.Mouse0);
				break;
			// Keeps everything after the command word, inner spaces included. A bare "type" gives
			// Substring(4) of a 4-character line, which is the empty string.
			case "type": Input.Type(line.Substring(Math.Min(line.Length, 5))); break;
			case "look": Look(); break;
			case "quit": Application.Quit(); break;
			case "": break;
			default: Console.WriteLine("unknown command: " + line); break;
		}
	}

	// Prints the screen; every rect is in the mouse's pixels, origin at the bottom left, like `click`.
	public static void Look()
	{
		Console.WriteLine("--- frame " + Time.frameCount + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
		foreach (Camera c in Host.Components<Camera>())
			if (c.tag == "MainCamera") Console.WriteLine("camera: " + (c.transform.parent == null ? "none" : c.transform.parent.name));
		Console.WriteLine("screen: " + Screen.width + "x" + Screen.height + (Screen.fullScreen ? " full screen" : " windowed")
			+ (Screen.lockCursor ? ", cursor locked" : ", cursor free") + (MusicManager.MusicOn ? ", music on" : ", music muted")
			+ (GameManager.ssao != null && GameManager.ssao.enabled ? ", ssao on" : ", ssao off"));
		Archer a = Archery.playerArcher;
		if (a != null)
			Console.WriteLine("player archer: stage " + a.arrowStage + (a.hasArrow ? ", arrow held" : ", no arrow")
				+ (a.arrowInNotchZone ? ", in notch zone" : "") + (a.arrowNotched ? ", notched" : "")
				+ ", draw " + a.arrowStrength.ToString("0.00", CultureInfo.InvariantCulture) + ", pose " + a.GetComponent<Animation>().playing);
		foreach (GUIText t in Host.Components<GUIText>())
			if (t.text != "") Console.WriteLine("text " + t.name + ": \"" + t.text + "\"");
		foreach (TextMesh t in Host.Components<TextMesh>())
			Console.WriteLine("mesh " + t.name + ": \"" + t.text + "\"");
		for (int i = 0; i < GUI.Drawn.Count; i++)
		{
			GUIDrawn d = GUI.Drawn[i];
			// A shadowed label is drawn several times: the last copy is the one seen.
			if (i + 1 < GUI.Drawn.Count && GUI.Drawn[i + 1].text == d.text && d.kind == "Label") continue;
			Rect r = d.rect;
			// GUI rects have their origin at the top left; this flips them to the bottom-left
			// origin that click uses. With height 1080, y 100 and h 50 the rect becomes y 930.
			r.y = Screen.height - r.y - r.height;
			Console.WriteLine("gui " + d.kind + " \"" + d.text + "\" " + r + (d.kind == "Toggle" ? (d.on ? " on" : " off") : ""));
		}
		foreach (GUITexture t in Host.Components<GUITexture>())
			Console.WriteLine("button " + t.name + " " + t.GetScreenRect());
		foreach (Renderer r in Host.Components<Renderer>())
		{
			// Trails are printed with their arrow below, not as objects of their own.
			if (r is TrailRenderer) continue;
			Transform t = r.transform;
			string what = r.sharedMaterial == null ? "none" : r.sharedMaterial.name + " " + r.sharedMaterial.color;
			if (r.name != "Shaft")
				Console.WriteLine("object " + t.name + " at " + t.position + " material " + what);
			else
			{
				Transform arrow = t.parent;
				TrailRenderer trail = arrow.GetComponentInChildren<TrailRenderer>();
				// A parent means the arrow is stuck, no Rigidbody means it has stopped, a
				// kinematic body means it is held in the hand, and otherwise it is flying.
				string state = arrow.parent != null ? "stuck in " + arrow.parent.name : arrow.GetComponent<Rigidbody>() == null ? "stopped"
					: arrow.rigidbody.isKinematic ? "held" : "flying";
				Console.WriteLine("arrow " + arrow.name + " at " + arrow.position + " forward " + arrow.forward + " " + state
					+ ", trail " + (trail.enabled ? "on " : "off ") + trail.sharedMaterial.GetColor("_TintColor"));
			}
		}
	}
}
