// Plain stand-in for the game engine (Unity) that the scripts in src/ were written for: the object
// model, Instantiate, the lifecycle messages, coroutines, Invoke and the frame loop. It is not the
// engine: nothing is drawn, and it holds only the members the scripts call plus the few the host
// in example/ and the tests use (Engine, GameObject.isPrefabAsset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int instanceId = ++nextId;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public int GetInstanceID() { return instanceId; }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static T Instantiate<T>(T original) where T : Object
		{
			return Instantiate(original, null);
		}

		/// <summary>
		/// Copies the original's whole hierarchy; see Cloner for which fields are carried over.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			// The copy can only be of a GameObject or a Component, since anything else fails this
			// cast; Unity can also instantiate other objects, such as assets.
			GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
			GameObject copy = Cloner.Clone(source, out Dictionary<object, object> map);
			copy.name = source.name + "(Clone)";
			if (parent != null)
			{
				copy.transform.SetParent(parent, false);
			}
			else
			{
				copy.transform.localPosition = source.transform.position;
				copy.transform.localRotation = source.transform.rotation;
			}
			if (Engine.running && copy.activeInHierarchy)
			{
				Engine.AwakeTree(copy);
			}
			return (T)map[original];
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		/// <summary>Host only: an asset outside the scene, which never runs, collides or is hit.</summary>
		public bool isPrefabAsset;

		public GameObject(string name, params Type[] componentTypes)
		{
			this.name = name;
			Engine.objects.Add(this);
			bool rect = Array.IndexOf(componentTypes, typeof(RectTransform)) >= 0;
			Attach(rect ? new RectTransform() : new Transform());
			foreach (Type t in componentTypes)
			{
				if (t != typeof(RectTransform)) AddComponent(t);
			}
		}

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					if (!t.gameObject.active) return false;
				}
				return true;
			}
		}

		/// <summary>Host and tests too: active in the hierarchy and not part of a prefab asset.</summary>
		public bool live
		{
			get
			{
				Transform t = transform;
				for (; t.parent != null; t = t.parent)
				{
					if (!t.gameObject.active) return false;
				}
				return t.gameObject.active && !t.gameObject.isPrefabAsset;
			}
		}

		/// <summary>
		/// No OnEnable or OnDisable is sent when the object is switched on or off, though Unity
		/// sends both. Switching off only ends the coroutines of this object and its children.
		/// </summary>
		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			if (value)
			{
				if (Engine.running && activeInHierarchy) Engine.AwakeTree(this);
			}
			else
			{
				Engine.StopCoroutinesIn(this);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (Engine.running && c is MonoBehaviour m && activeInHierarchy) Engine.Awake(m);
			return c;
		}

		internal void Attach(Component c)
		{
			c.owner = this;
			if (c is Transform t) transform = t;
			components.Add(c);
			if (c is MonoBehaviour m) Engine.behaviours.Add(m);
		}

		internal void Remove(Component c)
		{
			components.Remove(c);
			c.removed = true;
		}

		public T[] GetComponents<T>() where T : class
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
			{
				if (c is T t) found.Add(t);
			}
			return found.ToArray();
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components)
			{
				if (c is T found) return found;
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject owner;
		internal bool removed;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }

		public T GetComponent<T>() where T : class { return owner.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// This is a plain field, so setting it sends no OnEnable or OnDisable, unlike Unity's
		/// property. It only decides whether Start, the per-frame calls and other messages reach
		/// the behaviour.
		/// </summary>
		public bool enabled = true;
	}

	public class Coroutine
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal object wait;
		internal float resumeTime;
		internal int startFrame;
		internal bool done;
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame { }

	public class WaitForFixedUpdate { }

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine { routine = routine, owner = this };
			Engine.coroutines.Add(co);
			Engine.Step(co);
			return co;
		}

		public void StopCoroutine(Coroutine co)
		{
			if (co != null) co.done = true;
		}

		/// <summary>
		/// Stops every coroutine running this enumerator, whichever behaviour started it; Unity
		/// looks only at this behaviour's own coroutines.
		/// </summary>
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in Engine.coroutines)
			{
				if (co.routine == routine) co.done = true;
			}
		}

		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add(new Engine.PendingInvoke { owner = this, method = methodName, time = Engine.gameTime + time });
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public static class Time
	{
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

		public static float deltaTime { get; internal set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
	}

	/// <summary>
	/// Host and tests only: the registry of objects and the frame loop that the engine would run.
	/// </summary>
	public static class Engine
	{
		internal struct PendingInvoke
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<PendingInvoke> invokes = new List<PendingInvoke>();
		internal static bool running;
		internal static float gameTime;
		static float fixedTime;
		static int frame;
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>Forgets every object and timer, so a new scene can be built in the same process.</summary>
		public static void Reset()
		{
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			Physics.colliders.Clear();
			Physics.touching.Clear();
			running = false;
			gameTime = fixedTime = 0f;
			frame = 0;
			Time.timeScale = 1f;
			Time.deltaTime = 0f;
		}

		/// <summary>Every object made since the last Reset, prefab assets and copies included.</summary>
		public static IEnumerable<GameObject> Objects { get { return objects; } }

		/// <summary>Wakes the built scene: every Awake now, every Start in the first frame.</summary>
		public static void Activate(IEnumerable<GameObject> roots)
		{
			running = true;
			foreach (GameObject root in roots)
			{
				if (root.activeInHierarchy && !root.isPrefabAsset) AwakeTree(root);
			}
		}

		/// <summary>Runs the given real seconds as frames of realDelta (60 a second by default).</summary>
		public static void Run(float seconds, float realDelta = 1f / 60f)
		{
			int frames = (int)Math.Round(seconds / realDelta);
			for (int i = 0; i < frames; i++) Frame(realDelta);
		}

		public static void Frame(float realDelta)
		{
			frame++;
			float delta = realDelta * Time.timeScale;
			gameTime += delta;
			StartPending();

			fixedTime += delta;
			// Nothing limits how many fixed steps one long frame runs, unlike Unity's maximum
			// delta time. For example, a 1-second frame runs 50 FixedUpdate and physics steps.
			while (fixedTime >= Time.fixedDeltaTime)
			{
				fixedTime -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				CallAll("FixedUpdate");
				Physics.Step();
				Resume(co => co.wait is WaitForFixedUpdate);
			}

			Time.deltaTime = delta;
			StartPending();
			CallAll("Update");
			Resume(co => (co.wait == null && co.startFrame < frame) || (co.wait is WaitForSeconds && co.resumeTime <= gameTime));
			RunInvokes();
			CallAll("LateUpdate");
			Resume(co => co.wait is WaitForEndOfFrame);
		}

		/// <summary>Sends a message, such as OnApplicationPause, to every live behaviour.</summary>
		public static void SendToAll(string method, params object[] args)
		{
			foreach (MonoBehaviour m in behaviours.ToArray())
			{
				if (Live(m)) Send(m, method, args);
			}
		}

		internal static bool Live(MonoBehaviour m)
		{
			return !m.removed && m.enabled && m.gameObject.live;
		}

		static void StartPending()
		{
			foreach (MonoBehaviour m in behaviours.ToArray())
			{
				if (!m.started && m.awoken && Live(m))
				{
					m.started = true;
					Send(m, "Start");
				}
			}
		}

		static void CallAll(string method)
		{
			foreach (MonoBehaviour m in behaviours.ToArray())
			{
				if (m.started && Live(m)) Send(m, method);
			}
		}

		internal static void AwakeTree(GameObject go)
		{
			if (!go.activeSelf) return;
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour m) Awake(m);
			}
			foreach (Transform child in go.transform.children.ToArray()) AwakeTree(child.gameObject);
		}

		internal static void Awake(MonoBehaviour m)
		{
			if (m.awoken || !m.gameObject.live) return;
			m.awoken = true;
			Send(m, "Awake");
		}

		internal static void StopCoroutinesIn(GameObject go)
		{
			foreach (Coroutine co in coroutines)
			{
				for (Transform t = co.owner.transform; t != null; t = t.parent)
				{
					if (t.gameObject == go) co.done = true;
				}
			}
		}

		internal static void Step(Coroutine co)
		{
			if (co.done) return;
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch
			{
				co.done = true;
				// The exception leaves the frame loop and reaches the caller, whereas Unity logs
				// it, ends only that coroutine and keeps running.
				throw;
			}
			if (!more)
			{
				co.done = true;
				return;
			}
			// Only null, WaitForSeconds, WaitForFixedUpdate and WaitForEndOfFrame are ever
			// resumed. A yielded Coroutine, a number or any other value leaves the coroutine
			// waiting forever, where Unity waits for the nested coroutine or for one frame.
			co.wait = co.routine.Current;
			co.startFrame = frame;
			if (co.wait is WaitForSeconds w) co.resumeTime = gameTime + w.seconds;
		}

		static void Resume(Predicate<Coroutine> due)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (!co.done && due(co)) Step(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		static void RunInvokes()
		{
			foreach (PendingInvoke p in invokes.ToArray())
			{
				if (p.time > gameTime) continue;
				invokes.Remove(p);
				if (Live(p.owner)) Send(p.owner, p.method);
			}
		}

		/// <summary>Calls a method by name, private ones too, as the engine's messages do.</summary>
		internal static void Send(Component target, string method, params object[] args)
		{
			var key = (target.GetType(), method, args.Length);
			if (!methods.TryGetValue(key, out MethodInfo info))
			{
				for (Type t = target.GetType(); t != null && info == null; t = t.BaseType)
				{
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (mi.Name == method && mi.GetParameters().Length == args.Length) info = mi;
					}
				}
				methods[key] = info;
			}
			if (info == null) return;
			try
			{
				object result = info.Invoke(target, args);
				if (result is IEnumerator routine && target is MonoBehaviour m) m.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				// A script's exception is rethrown and stops the rest of the frame and of the
				// message loop. Unity logs it and goes on calling the other scripts.
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		/// <summary>Sends a message to every live behaviour on one object.</summary>
		internal static void SendMessage(GameObject go, string method, params object[] args)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour m && Live(m)) Send(m, method, args);
			}
		}
	}
}
