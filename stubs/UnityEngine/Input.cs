// Stand-in for the Unity engine's Input and Screen: the host sets keys, buttons, mouse and typed
// characters before a frame; what is "down" or "up" lasts that one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None, Backspace, Return, Escape, Space, LeftShift,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Mouse0, Mouse1, Mouse2
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static float axisX, axisY;

		public static Vector3 mousePosition { get; internal set; }
		public static string inputString { get; internal set; } = "";

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }

		/// <summary>
		/// Only the two mouse axes are read here, and any other name gives 0. Unity uses the axes
		/// set up in its input manager.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			return axisName == "Mouse X" ? axisX : axisName == "Mouse Y" ? axisY : 0f;
		}

		// Host side.
		public static void Press(KeyCode key) { if (held.Add(key)) down.Add(key); }
		public static void Release(KeyCode key) { if (held.Remove(key)) up.Add(key); }
		public static void Move(float dx, float dy) { axisX = dx; axisY = dy; }
		public static void Point(float x, float y) { mousePosition = new Vector3(x, y, 0f); }
		public static void Type(string text) { inputString += text; }

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			axisX = axisY = 0f;
			inputString = "";
		}

		internal static void Clear()
		{
			held.Clear();
			EndFrame();
			mousePosition = Vector3.zero;
		}
	}

	public static class Screen
	{
		static bool full, locked;

		/// <summary>
		/// Fixed sizes here. Unity reports the real window or display size.
		/// </summary>
		public static int width { get { return full ? 1920 : 1280; } }
		public static int height { get { return full ? 1080 : 720; } }
		public static bool fullScreen { get { return full; } set { full = value; } }

		// A locked cursor sits at the centre of the screen.
		public static bool lockCursor
		{
			get { return locked; }
			set
			{
				if (value && !locked) Input.Point(width / 2, height / 2);
				locked = value;
			}
		}
	}
}
