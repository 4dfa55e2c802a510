// Stand-in for Unity's engine: the host's handle on it (scenes, frames, input) and the lifecycle that drives the scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// What the host drives: LoadScene builds a scene through SceneBuilder, Step runs one frame of
	/// 1/60 s, and the input fields hold the frame's touches, keys and mouse. Messages (Awake,
	/// OnEnable, Start, Update, ...) are found by reflection, private and inherited ones included;
	/// an exception thrown by a script is printed and kept in <see cref="exceptions"/>, and the
	/// frame goes on, as in Unity.
	/// </summary>
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;

		/// <summary>Set by the host: makes the named scene's objects.</summary>
		public static Action<string> SceneBuilder;

		// The frame's input, read by Input and cleared after each Step (held buttons and the mouse
		// position persist until changed).
		public static readonly List<Touch> touches = new List<Touch>();
		public static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		public static readonly bool[] mouseButtonsDown = new bool[3], mouseButtonsUp = new bool[3], mouseButtonsHeld = new bool[3];
		public static Vector3 mousePosition;

		/// <summary>Set by Application.Quit.</summary>
		public static bool quitRequested;

		/// <summary>The 32 layer names; LayerMask.NameToLayer reads them.</summary>
		public static string[] layers = DefaultLayers();

		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-persistent");

		/// <summary>Exceptions thrown by scripts since the last Reset (each was printed as an error).</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Collider2D> colliders2D = new List<Collider2D>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static string pendingLevel;
		static int building, phase;

		class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public double time;
			public bool cancelled;
		}

		/// <summary>Unity's built-in layers that are looked up: Default (0) and UI (5).</summary>
		static string[] DefaultLayers()
		{
			string[] l = new string[32];
			Array.Fill(l, "");
			l[0] = "Default";
			l[5] = "UI";
			return l;
		}

		/// <summary>Every live GameObject, active or not, in creation order.</summary>
		public static IEnumerable<GameObject> AllObjects() => objects.FindAll(go => !go.destroyed);

		// ---------------------------------------------------------------- scenes and frames

		/// <summary>
		/// Destroys every object not kept by DontDestroyOnLoad (OnDisable, OnDestroy), then builds
		/// the named scene inside Build. Cancels a LoadLevel asked for before it.
		/// </summary>
		public static void LoadScene(string name)
		{
			pendingLevel = null;
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parentTransform == null && !go.keepOnLoad) DestroyNow(go);
			Compact();
			Application.loadedLevelName = name;
			Build(() => SceneBuilder?.Invoke(name));
		}

		/// <summary>
		/// Objects and components made inside make get Awake/OnEnable only when it returns: for each
		/// active object in creation order, each behaviour's Awake then its OnEnable.
		/// </summary>
		public static void Build(Action make)
		{
			building++;
			try { make(); }
			finally { building--; }
			if (building == 0)
				foreach (GameObject go in objects.ToArray()) SyncObject(go);
		}

		internal static bool Building => building > 0;

		/// <summary>
		/// One frame: Start for new behaviours, Update, invokes and coroutines, LateUpdate,
		/// end-of-frame coroutines, queued destroys, then a LoadLevel asked for this frame. The
		/// frame's input is cleared afterwards.
		/// </summary>
		public static void Step()
		{
			Time.frameCount++;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.timeDouble += Time.deltaTime;

			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.running && !mb.started && !mb.destroyed)
				{
					mb.started = true;
					Send(mb, "Start", null, false);
				}
			}
			SendToStarted("Update");
			RunInvokes();
			RunCoroutines(false);
			SendToStarted("LateUpdate");

			RunCoroutines(true);

			while (destroyQueue.Count > 0)
			{
				Object[] queued = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queued) DestroyNow(o);
			}

			if (pendingLevel != null) LoadScene(pendingLevel);

			ClearFrameInput();
			Compact();
		}

		static void SendToStarted(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.running && mb.started && !mb.destroyed) Send(mb, message, null, false);
		}

		static void ClearFrameInput()
		{
			touches.Clear();
			keysUp.Clear();
			Array.Clear(mouseButtonsDown);
			Array.Clear(mouseButtonsUp);
		}

		internal static void RequestLevel(string name) => pendingLevel = name;

		/// <summary>OnApplicationPause(true), then OnApplicationQuit, to every behaviour on active objects.</summary>
		public static void Quit()
		{
			List<MonoBehaviour> live = behaviours.FindAll(mb => !mb.destroyed && mb.gameObject.activeInHierarchy);
			foreach (MonoBehaviour mb in live) Send(mb, "OnApplicationPause", true, true);
			foreach (MonoBehaviour mb in live) Send(mb, "OnApplicationQuit", null, false);
		}

		/// <summary>For tests: forgets every object (no messages), timers, input and time.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects) MarkDestroyed(go);
			objects.Clear();
			behaviours.Clear();
			colliders.Clear();
			colliders2D.Clear();
			destroyQueue.Clear();
			invokes.Clear();
			coroutines.Clear();
			pendingLevel = null;
			building = 0;
			Time.ResetTime();
			ClearFrameInput();
			Array.Clear(mouseButtonsHeld);
			mousePosition = Vector3.zero;
			quitRequested = false;
			Application.loadedLevelName = "";
			layers = DefaultLayers();
			exceptions.Clear();
		}

		static void Compact()
		{
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			colliders.RemoveAll(c => c.destroyed);
			colliders2D.RemoveAll(c => c.destroyed);
		}

		// ---------------------------------------------------------------- registry and lifecycle

		internal static void Register(GameObject go) => objects.Add(go);

		internal static void RegisterComponent(Component c)
		{
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			else if (c is Collider col) colliders.Add(col);
			else if (c is Collider2D col2) colliders2D.Add(col2);
		}

		/// <summary>Brings the object and its children in line with their active state.</summary>
		internal static void SyncTree(GameObject go)
		{
			if (Building || go.destroyed) return;
			SyncObject(go);
			foreach (Transform child in go.transform.children.ToArray()) SyncTree(child.gameObject);
		}

		internal static void SyncObject(GameObject go)
		{
			if (Building || go.destroyed) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb) SyncBehaviour(mb);
		}

		/// <summary>
		/// Awake once when first active in the hierarchy, OnEnable when it becomes active and
		/// enabled, OnDisable when it stops; coroutines end when its object is deactivated.
		/// </summary>
		internal static void SyncBehaviour(MonoBehaviour mb)
		{
			if (Building || mb.destroyed) return;
			GameObject go = mb.gameObject;
			if (!go.activeInHierarchy)
			{
				Disable(mb);
				StopCoroutines(mb);
				return;
			}
			if (!mb.awoken)
			{
				mb.awoken = true;
				Send(mb, "Awake", null, false);
			}
			if (!mb.enabled) Disable(mb);
			else if (!mb.running && go.activeInHierarchy && !mb.destroyed)
			{
				mb.running = true;
				Send(mb, "OnEnable", null, false);
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.running) return;
			mb.running = false;
			Send(mb, "OnDisable", null, false);
		}

		internal static void QueueDestroy(Object obj)
		{
			if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
		}

		/// <summary>
		/// A GameObject gets OnDisable then OnDestroy (children too), then it is gone; an asset is
		/// just gone. The game destroys no components on their own.
		/// </summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				SendDestroyMessages(go);
				go.transform.parentTransform?.children.Remove(go.transform);
				MarkDestroyed(go);
			}
			else obj.destroyed = true;
		}

		static void SendDestroyMessages(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb) SendDestroyMessages(mb);
			foreach (Transform child in go.transform.children.ToArray()) SendDestroyMessages(child.gameObject);
		}

		static void SendDestroyMessages(MonoBehaviour mb)
		{
			if (mb.destroyed) return;
			Disable(mb);
			StopCoroutines(mb);
			CancelInvoke(mb);
			if (mb.awoken)
			{
				mb.awoken = false;
				Send(mb, "OnDestroy", null, false);
			}
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
			foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
		}

		// ---------------------------------------------------------------- messages

		static readonly Dictionary<(Type, string, bool), MethodInfo> messageCache = new Dictionary<(Type, string, bool), MethodInfo>();

		/// <summary>
		/// The most derived method of that name (private, protected or public) with no parameter or
		/// one; with an argument the one-parameter form is preferred.
		/// </summary>
		internal static MethodInfo FindMessage(Type type, string name, bool withArgument)
		{
			var key = (type, name, withArgument);
			if (messageCache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n > 1) continue;
					if (found == null || (n == 1) == withArgument) found = m;
				}
			}
			messageCache[key] = found;
			return found;
		}

		/// <summary>Calls the message if the behaviour has it; a returned IEnumerator runs as a coroutine.</summary>
		internal static void Send(MonoBehaviour mb, string name, object argument, bool withArgument)
		{
			MethodInfo m = FindMessage(mb.GetType(), name, withArgument);
			if (m == null) return;
			object[] args = null;
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				args = new[] { argument ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try
			{
				object result = m.Invoke(mb, args);
				if (result is IEnumerator routine) StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { LogException(e); }
		}

		internal static void LogException(Exception e)
		{
			exceptions.Add(e);
			string where = e.StackTrace?.Split('\n')[0].Trim() ?? "";
			Console.WriteLine("Error: " + e.GetType().Name + ": " + e.Message + (where.Length > 0 ? " (" + where + ")" : ""));
		}

		// ---------------------------------------------------------------- invokes

		internal static void AddInvoke(MonoBehaviour mb, string method, float time)
		{
			if (FindMessage(mb.GetType(), method, false) == null)
			{
				Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called.");
				return;
			}
			invokes.Add(new Invocation { owner = mb, method = method, time = Time.timeDouble + time });
		}

		internal static void CancelInvoke(MonoBehaviour mb)
		{
			foreach (Invocation i in invokes)
				if (ReferenceEquals(i.owner, mb)) i.cancelled = true;
		}

		/// <summary>Due invokes fire by game time, until cancelled or their behaviour is destroyed.</summary>
		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.cancelled) continue;
				if (i.owner.destroyed) { i.cancelled = true; continue; }
				if (i.time > Time.timeDouble + 1e-6) continue;
				i.cancelled = true;
				Send(i.owner, i.method, null, false);
			}
			invokes.RemoveAll(i => i.cancelled);
		}

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) return null;
			if (mb.destroyed || !mb.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = mb, routine = routine };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in coroutines)
				if (ReferenceEquals(c.owner, mb)) c.done = true;
		}

		/// <summary>Runs the routine to its next yield and notes what it waits for.</summary>
		static void Advance(Coroutine co)
		{
			object current;
			try
			{
				if (!co.routine.MoveNext()) { Finish(co); return; }
				current = co.routine.Current;
			}
			catch (Exception e)
			{
				co.done = true;
				LogException(e);
				return;
			}
			if (co.done) return;
			co.frame = Time.frameCount;
			co.phase = phase;
			switch (current)
			{
				case WaitForSeconds w:
					co.wait = Coroutine.Wait.Seconds;
					co.until = Time.timeDouble + w.seconds;
					break;
				case WaitForEndOfFrame _:
					co.wait = Coroutine.Wait.EndOfFrame;
					break;
				case Coroutine c:
					co.wait = Coroutine.Wait.Routine;
					co.waitFor = c;
					break;
				default:
					co.wait = Coroutine.Wait.NextFrame;
					break;
			}
		}

		/// <summary>A finished routine lets the routines waiting on it go on at once.</summary>
		static void Finish(Coroutine co)
		{
			co.done = true;
			foreach (Coroutine w in coroutines.ToArray())
				if (!w.done && w.wait == Coroutine.Wait.Routine && w.waitFor == co && !w.owner.destroyed && w.owner.gameObject.activeInHierarchy) Advance(w);
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			switch (co.wait)
			{
				case Coroutine.Wait.EndOfFrame: return endOfFrame && co.phase < phase;
				case Coroutine.Wait.Seconds: return !endOfFrame && co.frame < Time.frameCount && Time.timeDouble + 1e-6 >= co.until;
				case Coroutine.Wait.Routine: return !endOfFrame && co.waitFor.done;
				default: return !endOfFrame && co.frame < Time.frameCount;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			phase++;
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				if (Ready(co, endOfFrame)) Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---------------------------------------------------------------- Instantiate

		/// <summary>
		/// Copies the hierarchy with each component's fields; references into the copied hierarchy
		/// (and in arrays and lists) point at the copies. The copy stands where the original does,
		/// with no parent; Awake/OnEnable follow if it is active.
		/// </summary>
		internal static GameObject Clone(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneObject(original, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
			root.name = original.name + "(Clone)";
			root.transform.position = original.transform.position;
			root.transform.rotation = original.transform.rotation;
			SyncTree(root);
			return root;
		}

		static GameObject CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name) { layer = src.layer, tag = src.tag };
			if (!src.activeSelf) dst.SetActive(false);
			map[src] = dst;
			map[src.transform] = dst.transform;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				dst.Attach(copy);
				map[c] = copy;
			}
			if (parent != null)
			{
				dst.transform.parentTransform = parent;
				parent.children.Add(dst.transform);
			}
			foreach (Transform child in src.transform.children)
				if (!child.destroyed) CloneObject(child.gameObject, dst.transform, map);
			return dst;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
#pragma warning disable SYSLIB0050 // [NonSerialized] marks the engine's own bookkeeping, which a copy must not share.
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
#pragma warning restore SYSLIB0050
					if (TryCopy(f.GetValue(src), map, out object value)) f.SetValue(dst, value);
				}
			}
		}

		/// <summary>
		/// Values, strings and engine objects (remapped) are copied; arrays and lists get new
		/// containers; the game's [Serializable] classes are shared; anything else (dictionaries,
		/// delegates) keeps the new component's own value, as Unity does not copy it.
		/// </summary>
		static bool TryCopy(object value, Dictionary<Object, Object> map, out object result)
		{
			result = value;
			switch (value)
			{
				case null:
				case string _:
				case ValueType _:
					return true;
				case Object o:
					if (map.TryGetValue(o, out Object mapped)) result = mapped;
					return true;
				case Array a:
					Array copy = (Array)a.Clone();
					for (int i = 0; i < copy.Length; i++)
						if (TryCopy(copy.GetValue(i), map, out object e)) copy.SetValue(e, i);
					result = copy;
					return true;
				case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
					IList newList = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list) newList.Add(TryCopy(item, map, out object e2) ? e2 : item);
					result = newList;
					return true;
			}
			Type type = value.GetType();
			return type.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate) && type.Assembly != typeof(object).Assembly;
		}
	}
}
