// Stand-in for the Unity engine's player loop: levels, messages found by name, the frame order,
// coroutines, destroys at the frame's end and prefab cloning. Player/ and the tests drive it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static HashSet<GameObject> keep = new HashSet<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Object> toDestroy = new List<Object>();
		static Dictionary<int, Action> levels = new Dictionary<int, Action>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static int building, pendingLevel = -1;
		static float fixedTime;

		public static bool QuitRequested { get; internal set; }

		public static void RegisterLevel(int index, Action build) { levels[index] = build; }

		// Drops every object and the engine's own state: a fresh start for the tests.
		public static void Reset()
		{
			objects.Clear(); keep.Clear(); coroutines.Clear(); toDestroy.Clear();
			pendingLevel = -1; fixedTime = 0; QuitRequested = false;
			Time.time = 0; Time.frameCount = 0; Time.deltaTime = 0;
			Input.Clear();
			Screen.fullScreen = false; Screen.lockCursor = false;
			GUI.Reset();
			Physics.Reset();
			Network.Disconnect();
			MasterServer.ClearHostList();
		}

		public static void LoadLevel(int index)
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !keep.Contains(go)) DestroyNow(go);
			building++;
			levels[index]();
			building--;
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray()) Wake(c);
		}

		internal static void RequestLevel(int index) { pendingLevel = index; }

		// One frame of dt seconds, in the engine's order.
		public static void Step(float dt)
		{
			Time.frameCount++;
			Time.time += dt;
			Time.deltaTime = dt;
			foreach (Behaviour b in Behaviours())
				if (b.live && !b.started) { b.started = true; Call(b, "Start", null); }
			fixedTime += dt;
			while (fixedTime >= Time.fixedDeltaTime - 1e-5f)
			{
				fixedTime -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Message("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
			}
			Time.deltaTime = dt;
			Network.Poll();
			Message("Update");
			foreach (Coroutine c in coroutines.ToArray())
				if (c.frame != Time.frameCount && Time.time >= c.waitUntil) Resume(c);
			Message("LateUpdate");
			GUI.BeginFrame();
			foreach (Behaviour b in Behaviours())
				if (b.live && b.started) { GUI.BeginCall(); Call(b, "OnGUI", null); }
			GUI.EndFrame();
			Input.EndFrame();
			foreach (Object o in toDestroy.ToArray()) DestroyNow(o);
			toDestroy.Clear();
			if (pendingLevel >= 0)
			{
				int level = pendingLevel;
				pendingLevel = -1;
				LoadLevel(level);
			}
		}

		static List<Behaviour> Behaviours() { return Components<Behaviour>(); }

		static void Message(string name)
		{
			foreach (Behaviour b in Behaviours())
				if (b.live && b.started) Call(b, name, null);
		}

		internal static List<T> Components<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is T && !c.destroyed) list.Add((T)c);
			return list;
		}

		public static void SendMessage(GameObject go, string message, object arg)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) Call(c, message, arg);
		}

		public static void Broadcast(string message, object arg)
		{
			foreach (MonoBehaviour b in Components<MonoBehaviour>()) Call(b, message, arg);
		}

		// Finds the method by name like the engine: public or private, with its parameter or none.
		static MethodInfo Find(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
			methods[key] = m;
			return m;
		}

		internal static void Call(Component c, string name, object arg)
		{
			MethodInfo m = Find(c.GetType(), name);
			if (m == null) return;
			try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg }); }
			catch (TargetInvocationException e)
			{
				// Like the engine, an exception in a script is logged and the frame goes on.
				Console.Error.WriteLine(e.InnerException);
			}
		}

		internal static void Resume(Coroutine c)
		{
			c.frame = Time.frameCount;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Console.Error.WriteLine(e); more = false; }
			if (!more) { coroutines.Remove(c); return; }
			WaitForSeconds w = c.routine.Current as WaitForSeconds;
			c.waitUntil = w == null ? 0f : Time.time + w.seconds;
		}

		internal static void Wake(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || building > 0 || b.destroyed || !b.gameObject.activeInHierarchy) return;
			if (!b.awoken) { b.awoken = true; Call(b, "Awake", null); }
			if (b.enabled && !b.onEnabled && !b.destroyed && b.gameObject.activeInHierarchy)
			{
				b.onEnabled = true;
				Call(b, "OnEnable", null);
			}
		}

		internal static void Sleep(Behaviour b)
		{
			if (!b.onEnabled) return;
			b.onEnabled = false;
			Call(b, "OnDisable", null);
		}

		// Runs a change of activeSelf or parent and sends the messages for what it turned on or off.
		internal static void ChangeActivation(GameObject root, Action change)
		{
			List<GameObject> subtree = new List<GameObject>(root.transform.Subtree());
			List<bool> before = subtree.ConvertAll(g => g.activeInHierarchy);
			change();
			for (int i = 0; i < subtree.Count; i++)
			{
				GameObject g = subtree[i];
				if (g.activeInHierarchy == before[i]) continue;
				foreach (Component c in g.components.ToArray())
				{
					if (before[i] && c is Behaviour)
					{
						Sleep((Behaviour)c);
						coroutines.RemoveAll(co => co.owner == c);
					}
					else Wake(c);
				}
			}
		}

		internal static void Destroy(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			obj.pendingDestroy = true;
			GameObject go = obj as GameObject;
			if (go != null)
				foreach (GameObject g in go.transform.Subtree())
				{
					g.pendingDestroy = true;
					foreach (Component c in g.components) c.pendingDestroy = true;
				}
			toDestroy.Add(obj);
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = (Component)obj;
				if (c is Behaviour) { Sleep((Behaviour)c); if (((Behaviour)c).awoken) Call(c, "OnDestroy", null); }
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				coroutines.RemoveAll(co => co.owner == c);
				return;
			}
			List<GameObject> subtree = new List<GameObject>(go.transform.Subtree());
			foreach (GameObject g in subtree)
				foreach (Component c in g.components.ToArray())
					if (c is Behaviour) Sleep((Behaviour)c);
			foreach (GameObject g in subtree)
			{
				foreach (Component c in g.components.ToArray())
				{
					if (c is Behaviour && ((Behaviour)c).awoken) Call(c, "OnDestroy", null);
					c.destroyed = true;
				}
				coroutines.RemoveAll(co => co.owner != null && co.owner.gameObject == g);
				g.destroyed = true;
				objects.Remove(g);
				keep.Remove(g);
			}
			go.transform.SetParentRaw(null);
		}

		// Copies a template's hierarchy with its components; references inside it point at the copies.
		internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> made = new List<Component>();
			building++;
			foreach (GameObject g in src.transform.Subtree())
			{
				GameObject copy = new GameObject(g == src ? g.name + "(Clone)" : g.name);
				copy.tag = g.tag;
				copy.layer = g.layer;
				if (!g.activeSelf) copy.SetActive(false);
				copy.transform.localPosition = g.transform.localPosition;
				copy.transform.localRotation = g.transform.localRotation;
				copy.transform.localScale = g.transform.localScale;
				if (g != src) copy.transform.SetParentRaw((Transform)map[g.transform.parent]);
				map[g] = copy;
				map[g.transform] = copy.transform;
				foreach (Component c in g.components)
				{
					if (c is Transform || c.destroyed) continue;
					Component k = (Component)c.CloneRaw();
					k.gameObject = copy;
					k.pendingDestroy = false;
					Behaviour b = k as Behaviour;
					if (b != null) b.awoken = b.onEnabled = b.started = false;
					Renderer r = k as Renderer;
					if (r != null) r.ownMaterials = false;
					copy.components.Add(k);
					map[c] = k;
					made.Add(k);
				}
			}
			foreach (Component k in made) Remap(k, map);
			GameObject root = (GameObject)map[src];
			root.transform.position = position;
			root.transform.rotation = rotation;
			building--;
			foreach (GameObject g in root.transform.Subtree())
				foreach (Component c in g.components.ToArray()) Wake(c);
			return map[original];
		}

		/// <summary>
		/// Only fields that hold an Object or an array of Objects are pointed at the copies.
		/// References kept in lists still point into the template, whereas Unity's Instantiate
		/// remaps serialized lists too.
		/// </summary>
		static void Remap(Component k, Dictionary<Object, Object> map)
		{
			for (Type t = k.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(k);
					Object o = v as Object;
					Object to;
					if (o != null && map.TryGetValue(o, out to)) f.SetValue(k, to);
					else if (v is Object[])
					{
						Array a = (Array)((Array)v).Clone();
						for (int i = 0; i < a.Length; i++)
						{
							Object e = (Object)a.GetValue(i);
							if (e != null && map.TryGetValue(e, out to)) a.SetValue(to, i);
						}
						f.SetValue(k, a);
					}
				}
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum RuntimePlatform { LinuxPlayer }

	public static class Application
	{
		/// <summary>
		/// Always true in this stub. Unity gives false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// A fixed value in this stub. Unity reports the device's actual network state.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		/// <summary>
		/// Always LinuxPlayer here, whatever machine runs the code.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static void LoadLevel(int index) { Host.RequestLevel(index); }

		public static void Quit()
		{
			Host.Broadcast("OnApplicationQuit", null);
			Host.QuitRequested = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		/// <summary>
		/// Printed to standard output with an "Error: " prefix. Unity logs it to its console as an
		/// error.
		/// </summary>
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}
}
