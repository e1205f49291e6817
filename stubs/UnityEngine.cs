// Stand-in for the Unity engine (namespace UnityEngine), not the engine: a plain world of named
// objects and components that runs the game's scripts as the Unity player does (Awake, Start,
// Update and coroutines each frame, SendMessage, Find, prefabs, scene loads at the end of a
// frame, PlayerPrefs kept in a file). Nothing is drawn or heard. Player, at the end, is the
// driver that the host and the tests use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object Instantiate(Object original)
		{
			// Only a GameObject can be copied here; the cast throws for a component, which Unity's
			// Instantiate accepts, copying its whole object.
			GameObject copy = ((GameObject)original).Clone(null);
			Player.Wake(copy);
			return copy;
		}
		public static void Destroy(Object obj) { if (obj != null) Player.doomed.Add(obj); }
		/// <summary>
		/// The same cast: Unity also takes a component and keeps its object, but here a component
		/// throws.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) { ((GameObject)obj).kept = true; }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool kept;
		private readonly Transform trans = new Transform();

		public GameObject(string name)
		{
			this.name = name;
			trans.gameObject = this;
			components.Add(trans);
			Player.roots.Add(this);
		}

		public Transform transform { get { return trans; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy { get { return activeSelf && ((object)trans.parent == null || trans.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			// Unity calls OnEnable and OnDisable when an object is switched; this stub only runs
			// any pending Awake.
			activeSelf = value;
			Player.Wake(this);
		}

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() where T : Component { return components.OfType<T>().ToArray(); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			Player.Wake(this);
			return c;
		}

		// Unity's rules: private methods too; the argument only where the method takes one of its
		// type, else the method without parameters; an IEnumerator is started as a coroutine;
		// an inactive object gets nothing.
		public void SendMessage(string methodName, object value)
		{
			if (!activeInHierarchy) return;
			// When no component has the method nothing happens, where Unity's SendMessage by
			// default logs an error for a message that has no receiver.
			foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
				Player.Begin(b, Player.Invoke(b, methodName, value));
		}

		// By name, or by a path "parent/child" ending at the object; active objects only.
		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			return Player.All().FirstOrDefault(go => go.activeInHierarchy && go.At(path));
		}

		private bool At(string[] path)
		{
			Transform t = trans;
			for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
				if ((object)t == null || t.name != path[i]) return false;
			return true;
		}

		internal GameObject Clone(Transform parent)
		{
			GameObject copy = new GameObject((object)parent == null ? name + "(Clone)" : name);
			copy.activeSelf = activeSelf;
			copy.trans.parent = parent;
			copy.trans.localPosition = trans.localPosition;
			copy.trans.localScale = trans.localScale;
			copy.trans.localRotation = trans.localRotation;
			foreach (Component c in components)
				if (c != trans) copy.components.Add(c.CopyTo(copy));
			foreach (Transform child in trans.children.ToArray())
				child.gameObject.Clone(copy.trans);
			return copy;
		}
	}

	public class Component : Object
	{
		internal bool awoken, started;
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

		internal Component CopyTo(GameObject owner)
		{
			// Fields are copied as they stand, so a reference into the original's tree still
			// points there in the copy; Unity's Instantiate redirects such references to the
			// copied objects.
			Component c = (Component)MemberwiseClone();
			c.gameObject = owner;
			c.awoken = c.started = false;
			return c;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentT;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity, rotation = Quaternion.identity;

		public Transform parent
		{
			get { return parentT; }
			set
			{
				if ((object)parentT != null) parentT.children.Remove(this); else Player.roots.Remove(gameObject);
				parentT = value;
				if ((object)value != null) value.children.Add(this); else Player.roots.Add(gameObject);
			}
		}

		// A child, or a path of children, active or not.
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if ((object)t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public class Behaviour : Component { public bool enabled = true; }

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Player.Run(this, routine, null); }
		public Coroutine StartCoroutine(string methodName)
		{
			return Player.Run(this, (IEnumerator)Player.Invoke(this, methodName, null), methodName);
		}
		// Stops only the coroutines started by this name.
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Player.routines)
				if (c.owner == this && c.method == methodName) c.done = true;
		}
	}

	public class Collider : Component { public bool enabled = true; }
	public class BoxCollider : Collider {}
	/// <summary>
	/// Play does nothing here; Unity's Animator would switch to the named state.
	/// </summary>
	public class Animator : Behaviour { public void Play(string stateName) {} }

	public class AudioSource : Behaviour
	{
		public bool loop;
		public float volume = 1f;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Once set, isPlaying stays true, since only Play sets it; in Unity it turns false when a
		/// clip that does not loop ends.
		/// </summary>
		public void Play() { isPlaying = true; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type type) {} }

	public class YieldInstruction {}
	public sealed class WaitForEndOfFrame : YieldInstruction {}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal object wait;
		internal float until;
		internal int frame;
		internal bool atEndOfFrame, done;
	}

	public struct Vector2
	{
		public float x, y;
		public static Vector2 zero { get { return new Vector2(); } }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public static Quaternion identity { get { return new Quaternion { w = 1f }; } }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }
		public static Color white { get { return new Color(1f, 1f, 1f); } }
		public static Color gray { get { return new Color(.5f, .5f, .5f); } }
	}

	public enum KeyCode { Escape = 27 }
	public enum SystemLanguage { English, Korean, French, German, Japanese, Portuguese, Russian, Spanish, Unknown }

	public static class Application
	{
		public static int targetFrameRate;
		public static string loadedLevelName { get; internal set; }
		public static bool isLoadingLevel { get; internal set; }

		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage l;
				return Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out l) ? l : SystemLanguage.Unknown;
			}
		}

		// The level is loaded at the end of the frame.
		public static void LoadLevel(string name) { Player.nextLevel = name; }
		/// <summary>
		/// Only logged; the Unity player would close.
		/// </summary>
		public static void Quit() { Player.Log("Application.Quit"); }
		public static void CancelQuit() {}
		public static void OpenURL(string url) { Player.Log("OpenURL " + url); }
	}

	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		internal static string file;

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}
		public static void SetInt(string key, int value) { values[key] = value; Save(); }
		public static void SetString(string key, string value) { values[key] = value; Save(); }
		public static void DeleteKey(string key) { values.Remove(key); Save(); }
		public static void DeleteAll() { values.Clear(); Save(); }
		/// <summary>The saved keys, for the host's prefs command (not Unity's).</summary>
		public static IEnumerable<string> Keys { get { return values.Keys.ToArray(); } }

		// Written at every change as well, so progress lasts even when the process is killed.
		public static void Save()
		{
			if (file != null)
				File.WriteAllLines(file, values.Select(p => p.Key + "\t" + (p.Value is int ? "i" : "s") + "\t" + p.Value));
		}

		internal static void Load(string path)
		{
			file = path;
			values.Clear();
			if (path == null || !File.Exists(path)) return;
			foreach (string[] f in File.ReadAllLines(path).Select(l => l.Split('\t')).Where(f => f.Length == 3))
				values[f[0]] = f[1] == "i" ? (object)int.Parse(f[2]) : f[2];
		}
	}

	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get { return Player.FrameTime; } }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		internal static bool down, held, up;
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
	}

	public static class Resources
	{
		// The prefab that the host registered under the path, built once and kept out of the scene.
		public static Object Load(string path)
		{
			GameObject prefab;
			Func<GameObject> build;
			if (!Player.prefabCache.TryGetValue(path, out prefab) && Player.prefabs.TryGetValue(path, out build))
			{
				Player.loading = true;
				prefab = Player.prefabCache[path] = build();
				Player.loading = false;
				Player.roots.Remove(prefab);
			}
			return prefab;
		}
	}

	public static class Random
	{
		public static int Range(int min, int max) { return Player.random.Next(min, max); }
	}

	public static class Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Clamp(int value, int min, int max) { return Math.Min(Math.Max(value, min), max); }
		public static float Clamp01(float value) { return Math.Min(Math.Max(value, 0f), 1f); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
	}

	public static class Debug
	{
		/// <summary>
		/// A null message throws here on ToString, where Unity's Debug.Log prints "Null".
		/// </summary>
		public static void Log(object message) { Player.Log(message.ToString()); }
	}

	public static class Handheld
	{
		public static void StopActivityIndicator() {}
	}

	/// <summary>
	/// The driver: the scene builder and prefabs that the host registers, frames, keys and the
	/// mouse, and what the scripts print.
	/// </summary>
	public static class Player
	{
		public const float FrameTime = 1f / 60f;
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Object> doomed = new List<Object>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>();
		internal static System.Random random = new System.Random();
		internal static string nextLevel;
		internal static bool loading;
		private static int frame;
		private static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();

		/// <summary>Gives the action that builds a scene, or null for a name that is no scene.</summary>
		public static Func<string, Action> scenes;
		public static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		public static readonly List<string> log = new List<string>();
		public static Action<string> output;

		/// <summary>An empty world, prefs read from the file (none: kept in memory only).</summary>
		public static void Reset(string prefsFile)
		{
			foreach (GameObject go in roots.ToArray()) Kill(go);
			routines.Clear();
			doomed.Clear();
			prefabs.Clear();
			prefabCache.Clear();
			log.Clear();
			nextLevel = null;
			Time.timeScale = 1f;
			NGUITools.soundVolume = 1f;
			Everyplay.Reset();
			PlayerPrefs.Load(prefsFile);
		}

		public static void Log(string line)
		{
			log.Add(line);
			if (output != null) output(line);
		}

		/// <summary>The scene's root objects, those kept across loads left out.</summary>
		public static IEnumerable<GameObject> Roots { get { return roots.Where(r => !r.kept); } }

		public static T Find<T>() where T : Component
		{
			return All().Select(go => go.GetComponent<T>()).FirstOrDefault(c => (object)c != null);
		}

		/// <summary>NGUI's click: an active object under the finger whose collider is on.</summary>
		public static bool Click(string path)
		{
			GameObject go = GameObject.Find(path);
			Collider collider = go == null ? null : go.GetComponent<Collider>();
			if (collider == null || !collider.enabled) return false;
			go.SendMessage("OnClick", null);
			return true;
		}

		/// <summary>A key released in the next frame, which then runs.</summary>
		public static void KeyUp(KeyCode key)
		{
			Input.keysUp.Add(key);
			Step();
		}

		/// <summary>The finger at height y, pressed or not, for the next frame.</summary>
		public static void Mouse(float y, bool pressed)
		{
			Input.down = pressed && !Input.held;
			Input.up = !pressed && Input.held;
			Input.held = pressed;
			Input.mousePosition = new Vector3(0f, y, 0f);
		}

		public static void Wait(float seconds)
		{
			for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--) Step();
		}

		/// <summary>One frame: Start, Update, coroutines, end of frame, destroys, a scene load.</summary>
		public static void Step()
		{
			frame++;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += FrameTime;
			List<MonoBehaviour> live = All().Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour b in live)
				if (b.awoken && !b.started && b.enabled) { b.started = true; Begin(b, Invoke(b, "Start", null)); }
			foreach (MonoBehaviour b in live)
				if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Invoke(b, "Update", null);
			foreach (bool endOfFrame in new[] { false, true })
				foreach (Coroutine c in routines.ToArray())
					if (Ready(c, endOfFrame)) Advance(c, endOfFrame);
			routines.RemoveAll(c => c.done);
			foreach (Object o in doomed.ToArray()) Kill(o);
			doomed.Clear();
			Input.keysUp.Clear();
			Input.down = Input.up = false;
			if (nextLevel != null) Load();
		}

		/// <summary>Every object in the world, active or not.</summary>
		public static IEnumerable<GameObject> All()
		{
			return roots.ToArray().SelectMany(Tree);
		}

		private static IEnumerable<GameObject> Tree(GameObject go)
		{
			return new[] { go }.Concat(go.transform.children.ToArray().SelectMany(c => Tree(c.gameObject)));
		}

		private static void Load()
		{
			string name = nextLevel;
			nextLevel = null;
			Action build = scenes(name);
			if (build == null) { Log("Level '" + name + "' couldn't be loaded"); return; }
			foreach (GameObject go in roots.ToArray())
				if (!go.kept) Kill(go);
			Application.loadedLevelName = name;
			Application.isLoadingLevel = loading = true;
			build();
			Application.isLoadingLevel = loading = false;
			foreach (GameObject go in roots.ToArray()) Wake(go);
		}

		// Awake for the components of active objects that have not had it.
		internal static void Wake(GameObject go)
		{
			if (loading || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (!c.awoken) { c.awoken = true; Begin(c as MonoBehaviour, Invoke(c, "Awake", null)); }
			foreach (Transform t in go.transform.children.ToArray()) Wake(t.gameObject);
		}

		private static void Kill(Object o)
		{
			Component c = o as Component;
			// Unity calls OnDestroy on destroyed scripts; this stub only marks them and takes them
			// out.
			if (c != null) { c.destroyed = true; c.gameObject.components.Remove(c); return; }
			GameObject go = (GameObject)o;
			if (go.destroyed) return;
			if ((object)go.transform.parent != null) go.transform.parent.children.Remove(go.transform); else roots.Remove(go);
			Mark(go);
		}

		private static void Mark(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
			foreach (Transform t in go.transform.children) Mark(t.gameObject);
		}

		internal static object Invoke(object target, string name, object arg)
		{
			var key = (target.GetType(), name, arg == null ? null : arg.GetType());
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				for (Type t = target.GetType(); t != null && m == null; t = t.BaseType)
				{
					MethodInfo[] ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(x => x.Name == name).ToArray();
					m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
						?? ms.FirstOrDefault(x => x.GetParameters().Length == 0);
				}
				methods[key] = m;
			}
			if (m == null) return null;
			try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Error(e.InnerException); return null; }
		}

		private static void Error(Exception e)
		{
			Log("Exception: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace.Split('\n')[0].Trim());
		}

		internal static void Begin(MonoBehaviour owner, object result)
		{
			if (result is IEnumerator) Run(owner, (IEnumerator)result, null);
		}

		internal static Coroutine Run(MonoBehaviour owner, IEnumerator routine, string method)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine, method = method };
			routines.Add(c);
			Advance(c, false);
			return c;
		}

		private static bool Ready(Coroutine c, bool endOfFrame)
		{
			// A coroutine stops only when its owner is destroyed; Unity also stops it when the
			// owner's object is deactivated.
			if (c.owner == null) c.done = true;
			if (c.done) return false;
			if (c.wait is WaitForEndOfFrame) return endOfFrame && !(c.frame == frame && c.atEndOfFrame);
			if (endOfFrame || c.frame == frame) return false;
			Coroutine child = c.wait as Coroutine;
			return child != null ? child.done : Time.time >= c.until;
		}

		private static void Advance(Coroutine c, bool endOfFrame)
		{
			c.frame = frame;
			c.atEndOfFrame = endOfFrame;
			try { c.done = !c.routine.MoveNext(); }
			catch (Exception e) { c.done = true; Error(e); }
			if (c.done) return;
			c.wait = c.routine.Current;
			WaitForSeconds w = c.wait as WaitForSeconds;
			c.until = w != null ? Time.time + w.seconds : 0f;
		}
	}
}
