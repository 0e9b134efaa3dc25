// Stand-in for the Unity engine's immediate-mode GUI: records what OnGUI draws each frame (screen
// rect after GUI.matrix, text, state), gives a clicked text field the keyboard and flips clicked toggles.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIStyle
	{
		public string name = "";
		public int fontSize;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { name = other.name; fontSize = other.fontSize; }
	}

	public class GUISkin
	{
		/// <summary>
		/// Any name gives a new style with font size 14 in this stub; Unity looks the name up among
		/// the skin's styles.
		/// </summary>
		public GUIStyle GetStyle(string styleName) { return new GUIStyle { name = styleName, fontSize = 14 }; }
	}

	public class GUIDrawn
	{
		public string kind, text;
		public Rect rect;
		public Color color;
		public bool on;
	}

	public static class GUI
	{
		public static Color color = Color.white, contentColor = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static GUISkin skin = new GUISkin();
		internal static List<GUIDrawn> drawn = new List<GUIDrawn>(), drawing = new List<GUIDrawn>();
		static int control, focus = -1;
		static bool clicked;

		public static List<GUIDrawn> Drawn { get { return drawn; } }

		internal static void Reset() { focus = -1; drawn.Clear(); }

		internal static void BeginFrame()
		{
			drawing = new List<GUIDrawn>();
			control = 0;
			clicked = Input.GetMouseButtonDown(0);
			if (clicked) focus = -1;
		}

		internal static void BeginCall()
		{
			matrix = Matrix4x4.identity;
			color = contentColor = Color.white;
		}

		internal static void EndFrame() { drawn = drawing; }

		// GUI rects have their origin at the top left; the mouse has it at the bottom left.
		internal static bool Clicked(Rect screenRect)
		{
			Vector3 m = Input.mousePosition;
			return clicked && screenRect.Contains(new Vector2(m.x, Screen.height - m.y));
		}

		internal static Rect Draw(string kind, Rect r, string text, bool on)
		{
			Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.x, r.y, 0f));
			Vector3 b = matrix.MultiplyPoint3x4(new Vector3(r.x + r.width, r.y + r.height, 0f));
			Rect s = new Rect(a.x, a.y, b.x - a.x, b.y - a.y);
			drawing.Add(new GUIDrawn { kind = kind, text = text, rect = s, color = color, on = on });
			return s;
		}

		/// <summary>
		/// The style is ignored here, and Unity draws the label with it.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { Draw("Label", position, text, false); }

		public static string TextField(Rect position, string text, GUIStyle style)
		{
			int id = control++;
			if (Clicked(Draw("TextField", position, text, false))) focus = id;
			if (focus != id) return text;
			foreach (char ch in Input.inputString)
			{
				if (ch == '\b') { if (text.Length > 0) text = text.Substring(0, text.Length - 1); }
				else text += ch;
			}
			drawing[drawing.Count - 1].text = text;
			return text;
		}
	}

	public static class GUILayout
	{
		static Rect area;
		static float x;

		public static void BeginArea(Rect screenRect, GUIStyle style)
		{
			area = screenRect;
			x = screenRect.x + 4f;
			GUI.Draw("Area", screenRect, "", false);
		}

		/// <summary>
		/// These do nothing in this stub. Unity's layout groups nest and place the controls inside
		/// them, but here only the toggles are placed, left to right in the last area.
		/// </summary>
		public static void EndArea() { }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }

		// Toggles are laid out left to right: a box and its label.
		public static bool Toggle(bool value, string text)
		{
			Rect r = new Rect(x, area.y, 20f + 7f * text.Length, area.height);
			x += r.width + 4f;
			if (GUI.Clicked(GUI.Draw("Toggle", r, text, value))) value = !value;
			return value;
		}
	}
}
