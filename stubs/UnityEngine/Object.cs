// Stand-in for the Unity engine (UnityEngine.dll), written for this project: the object and
// component model, scenes and the frame loop with coroutines. Only what the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;
		int id = nextId++;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public int GetInstanceID() { return id; }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj)) Engine.pendingDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
		{
			if (!IsNull(obj)) obj.DestroyNow();
		}

		/// <summary>
		/// Only marks the object, so no OnDisable or OnDestroy message reaches scripts here,
		/// whereas Unity sends OnDestroy to each destroyed behaviour.
		/// </summary>
		internal virtual void DestroyNow() { destroyed = true; }

		internal virtual Object CloneObject()
		{
			var copy = (Object)MemberwiseClone();
			copy.id = nextId++;
			return copy;
		}

		/// <summary>
		/// For a component, Unity clones its whole GameObject and returns the matching component;
		/// here only the component is copied, still pointing at the original gameObject and not in
		/// its component list, and Awake runs only for a cloned GameObject.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			var copy = original.CloneObject();
			var go = copy as GameObject;
			if (go != null) Engine.AwakeAll(go);
			return copy;
		}

		/// <summary>
		/// Only components are searched, so asking for typeof(GameObject) finds nothing, unlike
		/// Unity.
		/// </summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			return Engine.ActiveObjects().SelectMany(go => go.components)
				.Where(c => type.IsInstanceOfType(c)).Cast<Object>().ToArray();
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly bool isAsset;
		bool self = true;

		public string tag { get; set; }
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			tag = "Untagged";
			isAsset = Engine.creatingAssets;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			if (!isAsset) Engine.objects.Add(this);
		}

		public bool activeSelf { get { return self; } }

		public bool activeInHierarchy
		{
			get { return self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		/// <summary>
		/// Sets the flag only; Unity also sends OnEnable or OnDisable and, on first activation,
		/// Awake.
		/// </summary>
		public void SetActive(bool value) { self = value; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>
		/// Awake runs even when the object is inactive, whereas Unity waits until the object
		/// becomes active before calling Awake; OnEnable is never sent here.
		/// </summary>
		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type, true);
			component.gameObject = this;
			components.Add(component);
			var behaviour = component as MonoBehaviour;
			if (behaviour != null)
			{
				if (Engine.building) Engine.pendingAwake.Add(behaviour);
				else Engine.Invoke(behaviour, "Awake");
			}
			return component;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

		/// <summary>
		/// Walks every descendant whether active or not, while Unity's overload without
		/// includeInactive skips inactive objects.
		/// </summary>
		public T[] GetComponentsInChildren<T>() { return Descendants().SelectMany(g => g.components).OfType<T>().ToArray(); }

		public Component[] GetComponentsInChildren(Type type)
		{
			return Descendants().SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
		}

		internal IEnumerable<GameObject> Descendants()
		{
			yield return this;
			foreach (var child in transform.children.ToList())
				foreach (var go in child.gameObject.Descendants()) yield return go;
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		/// <summary>Calls the method, whatever its access, on each behaviour of this object.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
			{
				var method = Engine.FindMethod(behaviour.GetType(), m => m.Name == methodName && Accepts(m.GetParameters(), value));
				if (method == null) continue;
				received = true;
				var args = method.GetParameters().Length == 0 ? new object[0] : new[] { value };
				try { method.Invoke(behaviour, args); }
				catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			}
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		static bool Accepts(ParameterInfo[] parameters, object value)
		{
			if (parameters.Length == 0) return value == null;
			if (parameters.Length != 1) return false;
			var type = parameters[0].ParameterType;
			return value == null ? !type.IsValueType : type.IsInstanceOfType(value);
		}

		internal override void DestroyNow()
		{
			foreach (var child in transform.children.ToList()) child.gameObject.DestroyNow();
			foreach (var component in components.ToList()) component.destroyed = true;
			if (transform.parent != null) transform.parent.children.Remove(transform);
			Engine.objects.Remove(this);
			destroyed = true;
		}

		internal override Object CloneObject()
		{
			// The clone keeps the original's name, where Unity appends "(Clone)".
			var copy = new GameObject(name);
			copy.tag = tag;
			copy.self = self;
			foreach (var component in components.Skip(1))
			{
				// MemberwiseClone copies fields as they are, so a reference to another object of
				// the original hierarchy still points at the original, whereas Unity redirects it
				// to the matching clone.
				var c = (Component)component.CloneObject();
				c.gameObject = copy;
				copy.components.Add(c);
			}
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.localScale = transform.localScale;
			foreach (var child in transform.children)
			{
				var childCopy = (GameObject)child.gameObject.CloneObject();
				childCopy.transform.SetParentLocal(copy.transform);
			}
			return copy;
		}

		/// <summary>
		/// Matches only the exact name; Unity also accepts a hierarchy path such as "Parent/Child".
		/// </summary>
		public static GameObject Find(string name)
		{
			return Engine.ActiveObjects().FirstOrDefault(go => go.name == name);
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		/// <summary>
		/// Any tag is accepted and an unknown one gives null, while Unity throws for a tag that
		/// isn't defined in its tag list.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Engine.ActiveObjects().FirstOrDefault(go => go.tag == tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.ActiveObjects().Where(go => go.tag == tag).ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type) { return gameObject.GetComponentsInChildren(type); }
		public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
		public Camera camera { get { return gameObject.camera; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Collider collider { get { return gameObject.collider; } }

		internal override void DestroyNow()
		{
			gameObject.components.Remove(this);
			destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		/// <summary>
		/// Only a flag; Unity also sends OnEnable or OnDisable when it changes.
		/// </summary>
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var coroutine = new Coroutine { routine = routine, owner = this };
			Engine.coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public static void print(object message) { Debug.Log(message); }

		internal override Object CloneObject()
		{
			var copy = (MonoBehaviour)base.CloneObject();
			copy.started = false;
			return copy;
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal object waitFor;
		internal float resumeAt;
		internal bool done;

		internal bool Ready()
		{
			if (waitFor is WaitForSeconds) return Time.time >= resumeAt;
			var coroutine = waitFor as Coroutine;
			if (coroutine != null) return coroutine.done;
			var www = waitFor as WWW;
			if (www != null) return www.isDone;
			var operation = waitFor as AsyncOperation;
			if (operation != null) return operation.isDone;
			return true;
		}

		internal void Step()
		{
			try
			{
				if (routine.MoveNext())
				{
					waitFor = routine.Current;
					var wait = waitFor as WaitForSeconds;
					if (wait != null) resumeAt = Time.time + wait.seconds;
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			done = true;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// The stand-in's own entry points for the host (the player and the tests): scene builders, the
	/// frame loop, and messages from the native side (UnitySendMessage).
	/// </summary>
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly System.Collections.Concurrent.ConcurrentQueue<string[]> messages = new System.Collections.Concurrent.ConcurrentQueue<string[]>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static bool building;
		internal static bool creatingAssets;
		internal static string pendingLevel;

		public static void RegisterScene(string sceneName, Action builder) { scenes[sceneName] = builder; }

		/// <summary>An object outside the scene, as a prefab is, until Instantiate clones it.</summary>
		public static GameObject NewAsset(string name)
		{
			creatingAssets = true;
			try { return new GameObject(name); }
			finally { creatingAssets = false; }
		}

		public static GameObject[] SceneRoots()
		{
			return objects.Where(go => go.transform.parent == null).ToArray();
		}

		/// <summary>Queues a message to an object by name, delivered at the start of the next frame.</summary>
		public static void SendMessage(string objectName, string methodName, string message)
		{
			messages.Enqueue(new[] { objectName, methodName, message });
		}

		internal static IEnumerable<GameObject> ActiveObjects()
		{
			return objects.ToList().Where(go => !go.destroyed && go.activeInHierarchy);
		}

		static IEnumerable<MonoBehaviour> ActiveBehaviours()
		{
			return ActiveObjects().SelectMany(go => go.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
		}

		/// <summary>The first matching instance method, whatever its access, from the type up.</summary>
		internal static MethodInfo FindMethod(Type type, Func<MethodInfo, bool> match)
		{
			for (; type != null; type = type.BaseType)
			{
				var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(match);
				if (method != null) return method;
			}
			return null;
		}

		internal static void Invoke(MonoBehaviour behaviour, string methodName)
		{
			var key = behaviour.GetType().FullName + "." + methodName;
			MethodInfo method;
			if (!methods.TryGetValue(key, out method))
				methods[key] = method = FindMethod(behaviour.GetType(), m => m.Name == methodName && m.GetParameters().Length == 0);
			if (method == null) return;
			try { method.Invoke(behaviour, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		internal static void AwakeAll(GameObject root)
		{
			foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>()) Invoke(behaviour, "Awake");
		}

		/// <summary>Runs one frame: messages, Start, Update, coroutines, LateUpdate, OnGUI, then destroys and level loads.</summary>
		public static void Frame()
		{
			Time.Advance();
			Input.BeginFrame();
			string[] message;
			while (messages.TryDequeue(out message))
			{
				var target = GameObject.Find(message[0]);
				if (target == null) { Debug.LogError("SendMessage: object not found: " + message[0]); continue; }
				try { target.SendMessage(message[1], message[2]); }
				catch (Exception e) { Debug.LogException(e); }
			}
			foreach (var behaviour in ActiveBehaviours().Where(b => !b.started))
			{
				behaviour.started = true;
				Invoke(behaviour, "Start");
			}
			foreach (var behaviour in ActiveBehaviours().Where(b => b.started && !b.destroyed)) Invoke(behaviour, "Update");
			foreach (var coroutine in coroutines.ToList())
			{
				if (coroutine.done) continue;
				if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy) coroutine.done = true;
				else if (coroutine.Ready()) coroutine.Step();
			}
			coroutines.RemoveAll(c => c.done);
			foreach (var behaviour in ActiveBehaviours().Where(b => b.started && !b.destroyed)) Invoke(behaviour, "LateUpdate");
			GUI.BeginFrame();
			// OnGUI runs once per frame here, while Unity may call it several times a frame, once
			// per GUI event such as layout and repaint.
			foreach (var behaviour in ActiveBehaviours().Where(b => b.started && !b.destroyed)) Invoke(behaviour, "OnGUI");
			foreach (var obj in pendingDestroy.ToList()) Object.DestroyImmediate(obj);
			pendingDestroy.Clear();
			if (pendingLevel != null) LoadPendingLevel();
		}

		static void LoadPendingLevel()
		{
			var sceneName = pendingLevel;
			pendingLevel = null;
			DestroyScene();
			Application.loadedLevelName = sceneName;
			building = true;
			try { scenes[sceneName](); }
			finally { building = false; }
			var awake = pendingAwake.ToList();
			pendingAwake.Clear();
			foreach (var behaviour in awake) if (!behaviour.destroyed) Invoke(behaviour, "Awake");
		}

		static void DestroyScene()
		{
			foreach (var go in SceneRoots()) go.DestroyNow();
			coroutines.Clear();
		}

		/// <summary>Destroys every scene object and forgets queued work (for tests).</summary>
		public static void Reset()
		{
			DestroyScene();
			pendingDestroy.Clear();
			pendingLevel = null;
			string[] message;
			while (messages.TryDequeue(out message)) { }
			Input.ResetAll();
			GUI.ResetAll();
		}
	}
}
