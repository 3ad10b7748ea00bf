// Stand-in for the Unity engine: the host's side of it. What the engine's player does for a built game
// (loading scenes, running frames, feeding input) is driven from here by the start (example/) and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

#pragma warning disable SYSLIB0050 // NonSerialized/Serializable mark what the engine copies

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>Length of one frame in game seconds (before Time.timeScale).</summary>
		public static float FrameLength = 1f / 30f;

		/// <summary>Set by Application.Quit; the host's loop ends.</summary>
		public static bool QuitRequested;

		/// <summary>Every Debug.Log/LogWarning/LogError line goes here (LogType.Log, Warning, Error).</summary>
		public static Action<LogType, string> LogHandler;

		/// <summary>The file PlayerPrefs are kept in; setting it reloads PlayerPrefs from that file.</summary>
		public static string PlayerPrefsPath { get { return PlayerPrefs.Path; } set { PlayerPrefs.Open(value); } }

		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		internal static int assetMode;
		static int holdDepth;
		static List<MonoBehaviour> held = new List<MonoBehaviour>();
		static readonly List<GameObject> sceneObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static List<Object> pendingDestroy = new List<Object>();
		static readonly List<WeakReference<Object>> tracked = new List<WeakReference<Object>>();
		static int trackPrune = 1024;
		static string pendingLevel;
		static bool inFrame, loading;

		/// <summary>Application.LoadLevel(name) builds the scene with this builder. While a builder runs,
		/// Awake/OnEnable are held back and called once it returns, in creation order, as a scene load does.</summary>
		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Builds objects into the current scene now, with Awake/OnEnable held back until build returns
		/// (the first scene's objects).</summary>
		public static void BuildScene(Action build)
		{
			holdDepth++;
			try { build(); }
			finally { holdDepth--; }
			if (holdDepth > 0) return;
			List<MonoBehaviour> list = held;
			held = new List<MonoBehaviour>();
			foreach (MonoBehaviour mb in list) mb.heldBack = false;
			foreach (MonoBehaviour mb in list) if (!mb.destroyed) Wake(mb);
		}

		/// <summary>Resources.Load(path) returns what build makes, built once on first load as an asset: every
		/// GameObject made while it runs belongs to no scene, gets no life cycle and is not found by Find.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; prefabs.Remove(path); }

		/// <summary>Runs one frame: FixedUpdate steps, Update, coroutines, LateUpdate, end of frame.</summary>
		public static void Frame()
		{
			if (inFrame) return;
			inFrame = true;
			try
			{
				Time.BeginFrame(FrameLength);
				Input.BeginFrame();
				RunStarts();
				// The number of fixed steps per frame has no limit here, unlike Unity, which caps
				// how much game time one frame may advance by Time.maximumDeltaTime.
				while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-7)
				{
					Time.fixedTimeD += Time.fixedDeltaTime;
					Time.inFixedStep = true;
					foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && Alive(mb)) Call(mb, "FixedUpdate");
					Physics.Step(Time.fixedDeltaTime);
					Time.inFixedStep = false;
				}
				RunStarts();
				foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && Alive(mb)) Call(mb, "Update");
				foreach (Coroutine c in coroutines.ToArray())
					if (!c.done && c.waitingOn == null && c.endOfFrame < 0 && Time.frameCount >= c.resumeFrame && Time.timeD >= c.wakeTime) Step(c);
				foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && Alive(mb)) Call(mb, "LateUpdate");
				foreach (Coroutine c in coroutines.ToArray())
					if (!c.done && c.endOfFrame >= 0 && c.endOfFrame <= Time.frameCount) { c.endOfFrame = -1; Step(c); }
				while (pendingDestroy.Count > 0)
				{
					List<Object> list = pendingDestroy;
					pendingDestroy = new List<Object>();
					foreach (Object o in list) if (!o.destroyed) DestroyNow(o);
				}
			}
			finally
			{
				Input.EndFrame();
				inFrame = false;
			}
			if (pendingLevel != null) LoadLevel(pendingLevel);
		}

		/// <summary>Runs frames until that much game time (unscaled) has passed.</summary>
		public static void Run(float seconds)
		{
			for (double t = 0; t < seconds - 1e-6 && !QuitRequested; t += FrameLength) Frame();
		}

		/// <summary>Holds a key down for the next frame.</summary>
		public static void PressKey(KeyCode key) { Input.pending.Add(key); }

		/// <summary>Holds an input axis at a value until set again.</summary>
		public static void SetAxis(string name, float value) { Input.axes[name] = value; }

		/// <summary>Seeds UnityEngine.Random.</summary>
		public static void Seed(int seed) { Random.rng = new System.Random(seed); }

		/// <summary>Every root GameObject of the scene, active or not, DontDestroyOnLoad ones included.</summary>
		public static List<GameObject> Roots()
		{
			List<GameObject> l = new List<GameObject>();
			foreach (GameObject go in sceneObjects) if (!go.destroyed && go.transform.parentT == null) l.Add(go);
			return l;
		}

		/// <summary>A GameObject by name or path (A/B/C), active ones first, then inactive; null if none.</summary>
		public static GameObject Find(string nameOrPath) { return FindGameObject(nameOrPath, true); }

		/// <summary>Sends OnApplicationFocus(focus) to every active MonoBehaviour, as the player does when the app gains or loses focus.</summary>
		public static void SendFocus(bool focus) { Broadcast("OnApplicationFocus", focus); }

		// ================= internals =================

		internal static void Log(LogType type, string text)
		{
			if (LogHandler != null) { LogHandler(type, text); return; }
			string p = type == LogType.Log ? "log" : type == LogType.Warning ? "warning" : "error";
			Console.WriteLine("[" + p + "] " + text);
		}

		internal static void Track(Object o)
		{
			if (o is GameObject || o is Component) return;
			tracked.Add(new WeakReference<Object>(o));
			if (tracked.Count < trackPrune) return;
			tracked.RemoveAll(w => { Object x; return !w.TryGetTarget(out x) || x.destroyed; });
			trackPrune = Math.Max(1024, tracked.Count * 2);
		}

		internal static void RegisterObject(GameObject go) { if (!go.isAsset) sceneObjects.Add(go); }

		static void Register(Component c)
		{
			if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
			else if (c is Collider) colliders.Add((Collider)c);
			else if (c is Rigidbody) bodies.Add((Rigidbody)c);
		}

		static void Unregister(Component c)
		{
			if (c is MonoBehaviour) behaviours.Remove((MonoBehaviour)c);
			else if (c is Collider) colliders.Remove((Collider)c);
			else if (c is Rigidbody) bodies.Remove((Rigidbody)c);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in sceneObjects.ToArray()) if (!go.destroyed) yield return go;
		}

		internal static IEnumerable<Object> ActiveSceneObjects(Type type)
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static List<Object> AllObjectsOfType(Type type)
		{
			List<Object> l = new List<Object>();
			if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(Component)))
			{
				foreach (GameObject go in SceneObjects())
				{
					if (type.IsInstanceOfType(go)) l.Add(go);
					foreach (Component c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) l.Add(c);
				}
			}
			foreach (WeakReference<Object> w in tracked)
			{
				Object o;
				if (w.TryGetTarget(out o) && !o.destroyed && type.IsInstanceOfType(o)) l.Add(o);
			}
			return l;
		}

		internal static GameObject FindGameObject(string name, bool inactiveToo)
		{
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			for (int pass = 0; pass < (inactiveToo ? 2 : 1); pass++)
			{
				foreach (GameObject go in SceneObjects())
				{
					if (go.activeInHierarchy != (pass == 0)) continue;
					Transform t = go.transform;
					int i = parts.Length - 1;
					for (; i >= 0 && t != null && t.go.name == parts[i]; i--) t = t.parentT;
					if (i < 0 && (!rooted || t == null)) return go;
				}
			}
			return null;
		}

		internal static GameObject LoadPrefab(string path)
		{
			GameObject go;
			if (prefabs.TryGetValue(path, out go) && go != null) return go;
			Func<GameObject> build;
			if (!prefabBuilders.TryGetValue(path, out build)) return null;
			assetMode++;
			try { go = build(); }
			finally { assetMode--; }
			prefabs[path] = go;
			return go;
		}

		// ---- life cycle ----

		static bool Alive(MonoBehaviour mb) { return !mb.destroyed && mb.isActiveAndEnabled; }

		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		// The most derived instance method of that name and arity, public or not.
		static MethodInfo FindMethod(Type type, string name, int argc)
		{
			(Type, string, int) key = (type, name, argc);
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length == argc) { m = mi; break; }
			methods[key] = m;
			return m;
		}

		internal static void Call(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
			if (m == null) return;
			try
			{
				object r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
				// Any message that returns an IEnumerator is run as a coroutine here, while Unity
				// allows this only for some messages, such as Start, and rejects it for Update.
				if (r is IEnumerator && !mb.destroyed) StartCoroutine(mb, (IEnumerator)r);
			}
			catch (Exception e) { LogException(e); }
		}

		/// <summary>
		/// Exceptions go out as LogType.Error here, while Unity reports them with
		/// LogType.Exception.
		/// </summary>
		internal static void LogException(Exception e) { Log(LogType.Error, e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }

		static void Broadcast(string name, params object[] args)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.awoken && Alive(mb)) Call(mb, name, args);
		}

		internal static void SendMessageTo(GameObject go, string name, object arg)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed && ((MonoBehaviour)c).awoken) Call((MonoBehaviour)c, name, arg);
		}

		internal static void SendQuit() { Broadcast("OnApplicationQuit"); }

		static void Wake(MonoBehaviour mb)
		{
			if (mb.destroyed || mb.heldBack || mb.go.isAsset || !mb.go.activeInHierarchy) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabled && !mb.enableCalled && !mb.destroyed && mb.go.activeInHierarchy)
			{
				mb.enableCalled = true;
				Call(mb, "OnEnable");
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			StopCoroutines(mb);
			if (!mb.enableCalled) return;
			mb.enableCalled = false;
			Call(mb, "OnDisable");
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.started && mb.awoken && Alive(mb)) { mb.started = true; Call(mb, "Start"); }
		}

		internal static void ComponentAdded(Component c)
		{
			if (c.go.isAsset) return;
			Register(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			// While a scene build runs, AddComponent defers Awake and OnEnable until the build
			// returns, unlike Unity, where AddComponent on an active object calls them before it
			// returns.
			if (holdDepth > 0) { mb.heldBack = true; held.Add(mb); }
			else Wake(mb);
		}

		// The GameObjects under go (itself included) whose activeInHierarchy follows go's.
		static List<GameObject> Subtree(GameObject go, List<GameObject> l)
		{
			l.Add(go);
			foreach (Transform ch in go.transform.children.ToArray()) if (ch.go.activeSelfFlag) Subtree(ch.go, l);
			return l;
		}

		static List<GameObject> Hierarchy(GameObject go, List<GameObject> l)
		{
			l.Add(go);
			foreach (Transform ch in go.transform.children.ToArray()) Hierarchy(ch.go, l);
			return l;
		}

		internal static void ActivationChanged(GameObject go, bool wasActive)
		{
			if (go.isAsset || go.destroyed) return;
			bool now = go.activeInHierarchy;
			if (now == wasActive) return;
			foreach (GameObject g in Subtree(go, new List<GameObject>()))
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.heldBack) continue;
					if (now) Wake(mb); else Disable(mb);
				}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.go == null || mb.go.isAsset || mb.heldBack || mb.destroyed || !mb.go.activeInHierarchy) return;
			if (mb.enabled) Wake(mb);
			else if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
		}

		internal static void ReplaceTransform(GameObject go)
		{
			Transform old = go.transform;
			RectTransform rt = (RectTransform)Activator.CreateInstance(typeof(RectTransform), true);
			rt.go = go;
			rt.localPosition = old.localPosition;
			rt.localRotation = old.localRotation;
			rt.localScale = old.localScale;
			rt.parentT = old.parentT;
			if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
			rt.children = old.children;
			foreach (Transform ch in rt.children) ch.parentT = rt;
			go.components[0] = rt;
			old.destroyed = true;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.go.activeInHierarchy)
			{
				Log(LogType.Error, "Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { routine = routine, owner = owner };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in coroutines.ToArray()) if (c.owner == (object)mb) { c.done = true; coroutines.Remove(c); }
		}

		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; coroutines.Remove(c); return; }
				bool more;
				try { more = c.routine.MoveNext(); }
				catch (Exception e) { LogException(e); more = false; }
				if (!more || c.done)
				{
					c.done = true;
					coroutines.Remove(c);
					Coroutine p = c.parent;
					if (p != null && !p.done && p.waitingOn == c) { p.waitingOn = null; Step(p); }
					return;
				}
				object y = c.routine.Current;
				c.resumeFrame = Time.frameCount + 1;
				c.wakeTime = 0;
				c.endOfFrame = -1;
				c.waitingOn = null;
				if (y is WaitForSeconds) c.wakeTime = Time.timeD + ((WaitForSeconds)y).seconds;
				else if (y is WaitForEndOfFrame) c.endOfFrame = inFrame ? Time.frameCount : Time.frameCount + 1;
				else if (y is Coroutine || y is IEnumerator)
				{
					Coroutine child = y as Coroutine ?? StartCoroutine(c.owner, (IEnumerator)y);
					if (child == null || child.done) continue;
					c.waitingOn = child;
					child.parent = c;
				}
				return;
			}
		}

		// ---- destroying ----

		internal static void DestroyLater(Object o)
		{
			if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject) DestroyGameObject((GameObject)o, true);
			else if (o is Transform) Log(LogType.Error, "Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (o is Component)
			{
				Component c = (Component)o;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !c.go.isAsset)
				{
					Disable(mb);
					if (mb.awoken) Call(mb, "OnDestroy");
				}
				c.destroyed = true;
				c.go.components.Remove(c);
				Unregister(c);
			}
			else o.destroyed = true;
		}

		static void DestroyGameObject(GameObject go, bool disableFirst)
		{
			if (go.destroyed) return;
			if (disableFirst && !go.isAsset && go.activeInHierarchy)
				foreach (GameObject g in Subtree(go, new List<GameObject>()))
					foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour) Disable((MonoBehaviour)c);
			List<GameObject> all = Hierarchy(go, new List<GameObject>());
			foreach (GameObject g in all)
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !g.isAsset) { StopCoroutines(mb); if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy"); }
				}
			foreach (GameObject g in all)
			{
				foreach (Component c in g.components) { c.destroyed = true; Unregister(c); }
				g.destroyed = true;
				sceneObjects.Remove(g);
			}
			Transform p = go.transform.parentT;
			if (p != null) p.children.Remove(go.transform);
		}

		// ---- scenes ----

		internal static void LoadLevel(string name)
		{
			pendingLevel = name;
			if (inFrame || loading) return;
			loading = true;
			try
			{
				while (pendingLevel != null)
				{
					string level = pendingLevel;
					pendingLevel = null;
					Action build;
					if (!scenes.TryGetValue(level, out build))
					{
						Log(LogType.Error, "Level '" + level + "' (-1) couldn't be loaded because it has not been added to the build settings.");
						break;
					}
					List<GameObject> roots = Roots().FindAll(r => !r.keepOnLoad);
					foreach (GameObject r in roots)
						if (r.activeInHierarchy)
							foreach (GameObject g in Subtree(r, new List<GameObject>()))
								foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour) Disable((MonoBehaviour)c);
					foreach (GameObject r in roots) DestroyGameObject(r, false);
					BuildScene(build);
				}
			}
			finally { loading = false; }
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (src == null)
			{
				// A non-GameObject original gets a memberwise copy here with only its top-level
				// arrays duplicated, so lists and nested objects stay shared; Unity instead copies
				// the object's serialized fields.
				Object a = original.CloneMemberwise();
				foreach (FieldInfo f in AllFields(a.GetType()))
				{
					Array arr = f.GetValue(a) as Array;
					if (arr != null) f.SetValue(a, arr.Clone());
				}
				a.name = original.name + "(Clone)";
				return a;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component[]> pairs = new List<Component[]>();
			GameObject root = CloneTree(src, null, map, pairs);
			foreach (Component[] p in pairs)
				foreach (FieldInfo f in SerializedFields(p[0].GetType()))
				{
					object v;
					if (TryCopy(f.GetValue(p[0]), map, 0, out v)) f.SetValue(p[1], v);
				}
			root.transform.localPosition = position ?? src.transform.position;
			root.transform.localRotation = rotation ?? src.transform.rotation;
			root.transform.localScale = src.transform.localScale;
			root.name = src.name + "(Clone)";
			if (!root.isAsset)
			{
				foreach (Component[] p in pairs)
				{
					Register(p[1]);
					MonoBehaviour mb = p[1] as MonoBehaviour;
					// Inside a scene build, clones wait like the scene's own objects, while in
					// Unity, Instantiate calls Awake and OnEnable of an active clone before it
					// returns.
					if (mb != null && holdDepth > 0) { mb.heldBack = true; held.Add(mb); }
				}
				if (holdDepth == 0)
					foreach (GameObject g in Hierarchy(root, new List<GameObject>()))
						foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour) Wake((MonoBehaviour)c);
			}
			return map[original];
		}

		static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<Object, Object> map, List<Component[]> pairs)
		{
			GameObject g = new GameObject(src.name, src.transform.GetType(), true);
			g.activeSelfFlag = src.activeSelfFlag;
			g.layer = src.layer;
			g.tag = src.tag;
			map[src] = g;
			if (parent != null)
			{
				g.transform.parentT = parent.transform;
				parent.transform.children.Add(g.transform);
			}
			foreach (Component c in src.components)
			{
				if (c.destroyed) continue;
				Component n = c is Transform ? g.transform : (Component)Activator.CreateInstance(c.GetType(), true);
				if (!(c is Transform)) { n.go = g; g.components.Add(n); }
				map[c] = n;
				pairs.Add(new Component[] { c, n });
			}
			foreach (Transform ch in src.transform.children) CloneTree(ch.go, g, map, pairs);
			return g;
		}

		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		static IEnumerable<FieldInfo> AllFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		// Fields the engine serializes: the engine's own component state, and public or [SerializeField] fields of scripts.
		static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> l;
			if (fieldCache.TryGetValue(type, out l)) return l;
			l = new List<FieldInfo>();
			foreach (FieldInfo f in AllFields(type))
			{
				if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
				if (f.DeclaringType.Assembly == typeof(Object).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) l.Add(f);
			}
			fieldCache[type] = l;
			return l;
		}

		static bool TryCopy(object v, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = v;
			// A null is kept as null here, while Unity gives a null field of a serializable class
			// type a new default instance when it copies it.
			if (v == null) return true;
			Object o = v as Object;
			if ((object)o != null)
			{
				Object c;
				if (map.TryGetValue(o, out c)) result = c;
				return true;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return true;
			if (v is Array)
			{
				Array a = (Array)v;
				// Multi-dimensional arrays are cloned here, and arrays of arrays are copied
				// element by element, though Unity serializes neither kind, so in Unity a clone
				// would not get their contents.
				if (a.Rank != 1) { result = a.Clone(); return true; }
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { object e; if (TryCopy(a.GetValue(i), map, depth + 1, out e)) n.SetValue(e, i); }
				result = n;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v) { object e; l.Add(TryCopy(x, map, depth + 1, out e) ? e : null); }
				result = l;
				return true;
			}
			if (t.IsValueType)
			{
				if (t.Assembly == typeof(Object).Assembly || t.Assembly == typeof(object).Assembly) return true;
				foreach (FieldInfo f in AllFields(t))
				{
					object e;
					if (TryCopy(f.GetValue(v), map, depth + 1, out e)) f.SetValue(v, e);
				}
				return true;
			}
			if (depth < 8 && (t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System"))
			{
				object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				foreach (FieldInfo f in SerializedFields(t))
				{
					object e;
					if (TryCopy(f.GetValue(v), map, depth + 1, out e)) f.SetValue(n, e);
				}
				result = n;
				return true;
			}
			return false;
		}
	}
}
