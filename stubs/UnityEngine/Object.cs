// Stand-in for Unity's engine: Object, GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>The game always passes DontRequireReceiver.</summary>
	public enum SendMessageOptions { DontRequireReceiver }

	/// <summary>
	/// Base of everything the engine owns. A destroyed object equals null and converts to false,
	/// as in Unity, while the C# reference itself stays usable.
	/// </summary>
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value ?? ""; }

		static bool Alive(Object o) => (object)o != null && !o.destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool la = Alive(a), lb = Alive(b);
			return la && lb ? ReferenceEquals(a, b) : la == lb;
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => Alive(o);

		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>Copies a GameObject's whole hierarchy (the game copies nothing else) and names the copy "(Clone)".</summary>
		public static Object Instantiate(Object original)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return Engine.Clone((GameObject)original);
		}

		/// <summary>Destroyed at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (Alive(obj)) Engine.QueueDestroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		/// <summary>The first component of the type on an object active in the hierarchy.</summary>
		public static T FindObjectOfType<T>() where T : Object
		{
			List<Object> found = FindAll(typeof(T), false);
			return found.Count > 0 ? (T)found[0] : null;
		}

		/// <summary>Live objects and components of the type in creation order; only on objects active in the hierarchy unless asked.</summary>
		internal static List<Object> FindAll(Type type, bool includeInactive)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.AllObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			return found;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Engine.Register(this);
		}

		public Transform transform { get; }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get; private set; } = true;

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentTransform)
					if (!t.gameObject.activeSelf || t.gameObject.destroyed) return false;
				return true;
			}
		}

		/// <summary>Sends OnEnable/OnDisable (and Awake the first time) through the hierarchy at once.</summary>
		public void SetActive(bool value)
		{
			if (activeSelf == value) return;
			activeSelf = value;
			Transform p = transform.parentTransform;
			if (p == null || p.gameObject.activeInHierarchy) Engine.SyncTree(this);
		}

		internal void Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
			Engine.RegisterComponent(c);
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			if (c is MonoBehaviour mb) Engine.SyncBehaviour(mb);
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		/// <summary>Depth first from this object; only objects active in the hierarchy unless asked.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) return;
			foreach (Component c in go.components)
				if (!c.destroyed && c is T t) list.Add(t);
			foreach (Transform child in go.transform.children)
				Collect(child.gameObject, includeInactive, list);
		}

		/// <summary>Calls the method on every MonoBehaviour here, private ones included.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) Engine.Send(mb, methodName, value, true);
		}

		/// <summary>An active object by name, or by a path such as "A/B/C" ("/A/B" for a root A).</summary>
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				Transform t = go.transform;
				int i = parts.Length - 1;
				while (i >= 0 && t != null && t.name == parts[i]) { t = t.parentTransform; i--; }
				if (i < 0 && (!rooted || t == null)) return go;
			}
			return null;
		}

		// Unity 4 shortcuts.
		public Renderer renderer => GetComponent<Renderer>();
		public AudioSource audio => GetComponent<AudioSource>();
	}

	/// <summary>Always attached: the engine sets its object before anything else can see it.</summary>
	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;

		public GameObject gameObject => owner;
		public Transform transform => owner.transform;
		public override string name { get => owner.name; set => owner.name = value; }
		public string tag { get => owner.tag; set => owner.tag = value; }

		public T GetComponent<T>() => owner.GetComponent<T>();
		public void SendMessage(string methodName, object value, SendMessageOptions options) => owner.SendMessage(methodName, value, options);

		// Unity 4 shortcuts.
		public Renderer renderer => owner.renderer;
		public AudioSource audio => owner.audio;
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;

		/// <summary>A MonoBehaviour gets OnEnable/OnDisable at once.</summary>
		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (this is MonoBehaviour mb) Engine.SyncBehaviour(mb);
			}
		}

		public bool isActiveAndEnabled => m_Enabled && owner.activeInHierarchy;
	}

	/// <summary>
	/// Game scripts. The engine finds their messages (Awake, Start, Update, OnEnable, ...) by name,
	/// private and inherited ones included; see Engine.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started, running;

		/// <summary>Calls the method after time seconds of game time, unless cancelled or destroyed first.</summary>
		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
		public void CancelInvoke() => Engine.CancelInvoke(this);

		/// <summary>Runs the routine at once up to its first yield; null if this object is inactive.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame { }

	/// <summary>A running routine; yield it to wait until it has finished.</summary>
	public sealed class Coroutine
	{
		internal enum Wait { NextFrame, Seconds, EndOfFrame, Routine }

		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal Wait wait;
		internal double until;
		internal int frame, phase;
		internal Coroutine waitFor;

		internal Coroutine() { }
	}
}
