// Stand-in for Unity's player loop: scenes, the frame loop in Unity's order, messages sent by
// reflection, coroutines, Invoke, Instantiate and Destroy. The start (host/) drives it a frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal class Invocation { public string method; public float at, repeat; }
		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static bool building, buildingAsset, quit;
		internal static string pendingLevel;
		internal static Action<string> sceneBuilder;
		internal static string[] levels = new string[0];
		internal static event Action BeforeFrame, PhysicsStep, LevelLoading;

		internal static void Register(GameObject go) { if (!go.isAsset) scene.Add(go); }
		internal static IEnumerable<GameObject> SceneObjects() { return scene.Where(g => !g.destroyed); }
		static IEnumerable<MonoBehaviour> Behaviours(bool enabledOnly)
		{
			foreach (var go in scene.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (var c in go.components.ToArray())
						if (c is MonoBehaviour m && !m.destroyed && m.awoken && (!enabledOnly || m.enabled)) yield return m;
		}

		internal static MethodInfo Method(Type t, string name)
		{
			if (methods.TryGetValue((t, name), out var mi)) return mi;
			for (var bt = t; bt != null && mi == null; bt = bt.BaseType)
				mi = bt.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
			return methods[(t, name)] = mi;
		}

		/// Calls a message on a behaviour as Unity does: by name, with or without its one argument; an IEnumerator it returns runs as a coroutine.
		internal static bool Call(MonoBehaviour m, string name, object arg)
		{
			var mi = Method(m.GetType(), name);
			if (mi == null) return false;
			var ps = mi.GetParameters();
			if (ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg))
			{
				try { arg = Convert.ChangeType(arg, ps[0].ParameterType); } catch { }
			}
			try
			{
				var r = mi.Invoke(m, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
				if (r is IEnumerator e) Start(m, e, null);
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
			return true;
		}

		/// Sends a message to every active behaviour in the scene (the network messages, OnApplicationQuit).
		internal static void Broadcast(string name, object arg) { foreach (var m in Behaviours(false)) Call(m, name, arg); }

		internal static void Awaken(Component c)
		{
			if (c.awoken || !c.go.activeInHierarchy) return;
			c.awoken = true;
			c.Awakened();
			if (!(c is MonoBehaviour m)) return;
			Call(m, "Awake", null);
			if (m.enabled && !m.destroyed) Call(m, "OnEnable", null);
		}
		internal static void ActiveChanged(GameObject go, bool now)
		{
			foreach (var c in go.components.ToArray())
			{
				if (now && !c.awoken) { Awaken(c); continue; }
				if (!(c is MonoBehaviour m)) continue;
				if (now) { if (!m.awoken) Awaken(m); else if (m.enabled) Call(m, "OnEnable", null); }
				else if (m.awoken) { if (m.enabled) Call(m, "OnDisable", null); m.StopAllCoroutines(); }
			}
			foreach (Transform child in go.transform) if (child.gameObject.active) ActiveChanged(child.gameObject, now);
		}
		static void AwakenAll() { foreach (var go in scene.ToArray()) if (!go.destroyed) foreach (var c in go.components.ToArray()) Awaken(c); }

		internal static void ScheduleDestroy(Object o, float at) { doomed.Add(new KeyValuePair<Object, float>(o, at)); }
		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go)
			{
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				foreach (var c in go.components.ToArray()) if (c is MonoBehaviour m && m.awoken && go.InScene) { if (m.enabled && go.activeInHierarchy) Call(m, "OnDisable", null); Call(m, "OnDestroy", null); m.awoken = false; }
				foreach (var c in go.components.ToArray()) DestroyNow(c);
				go.destroyed = true;
				go.transform.parent?.children.Remove(go.transform);
				scene.Remove(go);
			}
			else if (o is Component c)
			{
				if (c.awoken && c.go.InScene) c.Destroyed();
				if (c is MonoBehaviour m && m.awoken && c.go.InScene)
				{
					if (m.enabled && c.go.activeInHierarchy) Call(m, "OnDisable", null);
					Call(m, "OnDestroy", null);
					m.routines.Clear(); m.invokes.Clear();
				}
				c.destroyed = true;
				if (!(c is Transform)) c.go.components.Remove(c);
			}
			else o.destroyed = true;
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator e, string method)
		{
			var co = new Coroutine(owner, e, method);
			owner.routines.Add(co);
			co.Step();
			return co;
		}

		/// Clones an object as Instantiate does: a game object with its children, each component's serialized fields copied and references into the copied tree pointed at the copies.
		internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
		{
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				var copy = original.CloneAsset();
				copy.id = new Object().id;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			bool wasBuilding = building, wasAsset = buildingAsset;
			building = true; buildingAsset = false;
			var root = CloneTree(srcGo, null, map);
			building = wasBuilding; buildingAsset = wasAsset;
			root.name = srcGo.name + "(Clone)";
			root.transform.localPos = pos ?? srcGo.transform.localPos;
			root.transform.localRot = rot ?? srcGo.transform.localRot;
			foreach (var pair in map) if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
			if (!building) foreach (var pair in map) if (pair.Value is Component c) Awaken(c);
			return map[original];
		}
		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, active = src.active };
			map[src] = go; map[src.transform] = go.transform;
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPos = src.transform.localPos; go.transform.localRot = src.transform.localRot; go.transform.localScl = src.transform.localScl;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.go = go; go.components.Add(copy); map[c] = copy;
			}
			foreach (Transform child in src.transform) CloneTree(child.gameObject, go.transform, map);
			return go;
		}
		static readonly HashSet<string> engineState = new HashSet<string> { "go", "destroyed", "id", "children", "parentT", "localPos", "localRot", "localScl", "awoken", "started", "routines", "invokes" };
		static readonly Dictionary<Type, FieldInfo[]> copied = new Dictionary<Type, FieldInfo[]>();
		static FieldInfo[] Copied(Type t)
		{
			if (copied.TryGetValue(t, out var fs)) return fs;
			var list = new List<FieldInfo>();
			for (var bt = t; bt != typeof(Object); bt = bt.BaseType)
				foreach (var f in bt.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (engineState.Contains(f.Name) || f.IsInitOnly) continue;
					bool engine = bt.Assembly == typeof(Object).Assembly;
					var ft = f.FieldType;
					bool serializable = ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) || SerializableClass(ft);
					if (engine || (Serialized(f) && serializable)) list.Add(f);
				}
			return copied[t] = list.ToArray();
		}
		static bool Serialized(FieldInfo f) { return !f.IsInitOnly && ((f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), false)); }
		/// A plain [Serializable] class, whose fields the serializer copies as a value.
		static bool SerializableClass(Type t) { return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerable).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t); }
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			foreach (var f in Copied(src.GetType())) f.SetValue(dst, Remap(f.GetValue(src), map));
		}
		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var n) ? n : v;
			if (v is Array a && !a.GetType().GetElementType().IsPrimitive)
			{
				var copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (var item in l) copy.Add(Remap(item, map));
				return copy;
			}
			if (v != null && SerializableClass(v.GetType()))
			{
				var copy = memberwiseClone.Invoke(v, null);
				foreach (var f in v.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
					if (Serialized(f)) f.SetValue(copy, Remap(f.GetValue(v), map));
				return copy;
			}
			return v;
		}
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);

		/// Builds a scene in code as the start describes it, then wakes what it made.
		internal static void Build(Action make)
		{
			bool was = building; building = true;
			try { make(); } finally { building = was; }
			if (!building) AwakenAll();
		}
		/// Makes a prefab or other asset that stays out of the scene until it is instantiated.
		internal static GameObject Asset(string name, Action<GameObject> make)
		{
			bool was = buildingAsset; buildingAsset = true;
			try { var go = new GameObject(name); make(go); return go; } finally { buildingAsset = was; }
		}

		internal static void LoadLevelNow(string name)
		{
			pendingLevel = null;
			foreach (var go in scene.ToArray()) if (!go.destroyed && go.transform.parent == null && !go.keep) DestroyNow(go);
			int index = Array.IndexOf(levels, name);
			Application.loadedLevelName = name; Application.loadedLevel = index;
			Time.levelStart = Time.time;
			LevelLoading?.Invoke();
			Build(() => sceneBuilder(name));
			foreach (var go in scene.ToArray()) if (!go.destroyed) go.SendMessage("OnLevelWasLoaded", index, SendMessageOptions.DontRequireReceiver);
		}

		/// One frame, in Unity's order.
		internal static void Frame()
		{
			Time.frameCount++;
			// Each frame advances a fixed frameStep scaled by timeScale, unlike Unity, where
			// deltaTime is the measured length of the last frame; realtimeSinceStartup likewise
			// grows by frameStep rather than by wall time.
			Time.deltaTime = Time.frameStep * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += Time.frameStep;
			Input.BeginFrame();
			BeforeFrame?.Invoke();
			foreach (var m in Behaviours(true).ToList()) if (!m.started) { m.started = true; Call(m, "Start", null); }
			Time.fixedBacklog += Time.deltaTime;
			while (Time.fixedDeltaTime > 0 && Time.fixedBacklog >= Time.fixedDeltaTime)
			{
				Time.fixedBacklog -= Time.fixedDeltaTime;
				foreach (var m in Behaviours(true).ToList()) if (m.started) Call(m, "FixedUpdate", null);
				PhysicsStep?.Invoke();
				Resume(Coroutine.Phase.Fixed);
			}
			foreach (var m in Behaviours(true).ToList()) if (m.started) Call(m, "Update", null);
			foreach (var m in Behaviours(false).ToList())
				foreach (var inv in m.invokes.ToArray())
					if (inv.at <= Time.time && m.invokes.Contains(inv))
					{
						if (inv.repeat < 0) m.invokes.Remove(inv); else inv.at += Math.Max(inv.repeat, Time.frameStep);
						Call(m, inv.method, null);
					}
			Resume(Coroutine.Phase.Update);
			foreach (var m in Behaviours(true).ToList()) if (m.started) Call(m, "LateUpdate", null);
			GUI.BeginPass();
			// OnGUI runs once per frame here, unlike Unity, which calls it for a layout pass, a
			// repaint and each input event.
			foreach (var m in Behaviours(true).ToList()) if (m.started) { GUI.ResetState(); Call(m, "OnGUI", null); }
			GUI.EndPass();
			Resume(Coroutine.Phase.EndOfFrame);
			if (pendingLevel != null) LoadLevelNow(pendingLevel);
			foreach (var d in doomed.ToArray()) if (d.Value <= Time.time) { doomed.Remove(d); DestroyNow(d.Key); }
		}
		static void Resume(Coroutine.Phase phase)
		{
			foreach (var m in Behaviours(false).ToList())
				foreach (var co in m.routines.ToArray()) if (!co.done && co.Ready(phase)) co.Step();
		}
		internal static void Quit() { Broadcast("OnApplicationQuit", null); quit = true; }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// isDone is always true and progress always 1, unlike Unity, where an asynchronous operation
	/// reports its progress until it finishes.
	/// </summary>
	public class AsyncOperation : YieldInstruction { public bool isDone { get { return true; } } public float progress { get { return 1; } } }

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Phase { Update, Fixed, EndOfFrame }
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly string method;
		internal bool done;
		object waitFor; float until; int frame;
		internal IEnumerator Root { get; }
		internal Coroutine(MonoBehaviour o, IEnumerator e, string m) { owner = o; Root = e; method = m; if (e != null) stack.Push(e); else done = true; }
		internal void Stop() { done = true; owner.routines.Remove(this); }
		internal bool Ready(Phase p)
		{
			switch (waitFor)
			{
				case WaitForFixedUpdate _: return p == Phase.Fixed;
				case WaitForEndOfFrame _: return p == Phase.EndOfFrame;
				case WaitForSeconds _: return p == Phase.Update && Time.time >= until;
				case Coroutine c: return p == Phase.Update && c.done;
				case WWW w: return p == Phase.Update && w.isDone;
				default: return p == Phase.Update && Time.frameCount > frame;
			}
		}
		internal void Step()
		{
			while (!done)
			{
				if (owner.destroyed) { Stop(); return; }
				var top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) Stop();
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				waitFor = y; frame = Time.frameCount;
				if (y is WaitForSeconds w) until = Time.time + w.seconds;
				return;
			}
		}
	}

	public static class Time
	{
		internal static float frameStep = 1f / 60, fixedBacklog, levelStart;
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1;
		public static float timeSinceLevelLoad { get { return time - levelStart; } }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; }
		/// <summary>
		/// These are fixed values: never the editor, always playing and always the Linux player,
		/// whatever machine runs the code.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool runInBackground { get; set; }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		/// <summary>
		/// Gives the working directory, unlike Unity, where dataPath is the player's data folder.
		/// </summary>
		public static string dataPath { get { return System.IO.Directory.GetCurrentDirectory(); } }
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }
		public static void LoadLevel(int index) { LoadLevel(Engine.levels[index]); }
		public static void Quit() { Engine.Quit(); }
		/// <summary>
		/// Only logs the address, unlike Unity, which opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13 }

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		/// <summary>
		/// Writes to the console exactly as Log does, with no error level, unlike Unity, which
		/// marks the entry as an error.
		/// </summary>
		public static void LogError(object message) { Log(message); }
		public static void LogException(Exception e) { Console.WriteLine(e); }
		/// <summary>
		/// The DrawLine overloads draw nothing; in Unity they draw in the editor's Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}

	public static class PlayerPrefs
	{
		internal static string file = "playerprefs.txt";
		static Dictionary<string, string> values;
		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (System.IO.File.Exists(file))
					foreach (var line in System.IO.File.ReadAllLines(file)) { int i = line.IndexOf('='); if (i > 0) values[line.Substring(0, i)] = line.Substring(i + 1); }
				return values;
			}
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string fallback) { return Values.TryGetValue(key, out var v) ? v : fallback; }
		/// <summary>
		/// Every SetString rewrites the whole file at once, unlike Unity, which keeps changes in
		/// memory until Save or quit.
		/// </summary>
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static void Save() { System.IO.File.WriteAllLines(file, Values.Select(p => p.Key + "=" + p.Value)); }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		/// <summary>
		/// Paths are exact keys in the assets dictionary, which is filled in code, and nothing is
		/// read from disk, unlike Unity's Resources folders.
		/// </summary>
		public static Object Load(string path) { return assets.TryGetValue(path, out var o) ? o : null; }
		public static Object Load(string path, Type t) { var o = Load(path); return o != null && t.IsInstanceOfType(o) ? o : null; }
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll() { return LoadAll("", typeof(Object)); }
		public static Object[] LoadAll(string path, Type t)
		{
			return assets.Where(p => (p.Key.StartsWith(path + "/") || path == "") && t.IsInstanceOfType(p.Value)).OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Value).ToArray();
		}
		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		/// <summary>
		/// UnloadAsset does nothing, and UnloadUnusedAssets returns an operation that is already
		/// done.
		/// </summary>
		public static void UnloadAsset(Object o) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	/// The web stand-in: these machines reach no site, so every request ends at once with an error.
	public class WWW : IDisposable
	{
		public WWW(string url) { this.url = url; }
		public string url { get; }
		public bool isDone { get { return true; } }
		public string error { get { return "Cannot resolve destination host"; } }
		public string text { get { return ""; } }
		public byte[] bytes { get { return new byte[0]; } }
		public void Dispose() { }
	}

	public sealed class Ping
	{
		readonly System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
		public Ping(string address) { ip = address; }
		public string ip { get; }
		/// <summary>
		/// isDone is true at once, and time is the milliseconds since the Ping was made, unlike
		/// Unity, where time is the round-trip time and -1 before a reply arrives.
		/// </summary>
		public bool isDone { get { return true; } }
		public int time { get { return (int)watch.ElapsedMilliseconds; } }
	}

	public static class Cursor
	{
		/// <summary>
		/// SetCursor ignores its arguments, and visible is only stored, so it hides no cursor.
		/// </summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { }
		public static bool visible { get; set; } = true;
	}
	public enum CursorMode { Auto, ForceSoftware }
}
