// Stand-in for the Unity engine's cameras, renderers, materials, meshes, text, audio, particles and
// animation. Nothing is drawn or played: each keeps the state the scripts set, for the start's `look`.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public int cullingMask = -1;
		/// <summary>
		/// Always the whole screen size; Unity gives the size of the camera's viewport rect in
		/// pixels.
		/// </summary>
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		public static Camera main
		{
			get
			{
				foreach (Camera c in Host.Components<Camera>())
					if (c.enabled && c.tag == "MainCamera") return c;
				return null;
			}
		}
	}

	public static class LayerMask
	{
		public static int NameToLayer(string layerName)
		{
			// Only these two names are known; Unity looks names up in the project's layer
			// settings.
			return layerName == "Default" ? 0 : layerName == "CloseCamera" ? 8 : -1;
		}
	}

	public class Material : Object
	{
		Dictionary<string, Color> colours = new Dictionary<string, Color>();
		public Material(string name) { this.name = name; }
		public Material(Material source) { name = source.name; colours = new Dictionary<string, Color>(source.colours); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string propertyName, Color value) { colours[propertyName] = value; }
		public Color GetColor(string propertyName)
		{
			Color c;
			return colours.TryGetValue(propertyName, out c) ? c : Color.white;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] mats = new Material[0];
		internal bool ownMaterials;

		public Material sharedMaterial
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set { mats = new Material[] { value }; ownMaterials = false; }
		}

		// Like the engine, the first read gives this renderer its own copies of its materials.
		public Material[] materials
		{
			get
			{
				if (!ownMaterials)
				{
					mats = System.Array.ConvertAll(mats, m => m == null ? null : new Material(m));
					ownMaterials = true;
				}
				return mats;
			}
			set { mats = value; ownMaterials = true; }
		}

		public Material material { get { return materials.Length > 0 ? materials[0] : null; } set { materials = new Material[] { value }; } }
	}

	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public Vector4[] tangents = new Vector4[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public int vertexCount { get { return vertices.Length; } }

		public void Clear()
		{
			vertices = normals = new Vector3[0];
			tangents = new Vector4[0];
			uv = new Vector2[0];
			triangles = new int[0];
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
	}

	public class Animation : Behaviour
	{
		internal string playing = "";
		public void CrossFade(string animationName) { playing = animationName; }
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public bool mute;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop, since no clip plays out; in Unity it turns false when a
		/// non-looping clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public int fontSize;
		public Vector2 pixelOffset;
	}

	public class GUITexture : Behaviour
	{
		public Rect pixelInset;

		// The object's position is in viewport units; the inset is in pixels.
		public Rect GetScreenRect()
		{
			Vector3 p = transform.position;
			return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public static class Gizmos
	{
		// Editor drawing only: the player draws no gizmos.
		public static Color color;
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
