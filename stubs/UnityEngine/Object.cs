// Stand-in for UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour: the host's object
// model (hierarchy, components, messages, coroutines, Invoke, Instantiate, Destroy), driven by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's object model in plain C#, with null tests treating a destroyed object as
	/// equal to null. Each GameObject keeps its components in a list whose first entry is its
	/// Transform, and lookups skip destroyed components. Destroying, activating, enabling,
	/// coroutines and Invoke hand their work to EngineLoop. Messages finds script methods by
	/// reflection and caches what it finds.
	/// </summary>
	public class Object
	{
		static int nextId;
		readonly int instanceId = ++nextId;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get => objectName; set => objectName = value; }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() => instanceId;
		public override string ToString() => name + " (" + GetType().Name + ")";
		public override int GetHashCode() => instanceId;
		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

		static bool IsNull(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);

		// a copy of an asset that is not a GameObject or Component (materials, meshes, curves)
		internal virtual Object CloneAsset() => (Object)MemberwiseClone();

		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, null, parent, worldPositionStays);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Instantiate(original, position, rotation, null, true);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, position, rotation, parent, true);
		}
		public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, null, null, true);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, position, rotation, null, true);

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (obj) EngineLoop.QueueDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
		/// <summary>
		/// The allowDestroyingAssets argument is ignored in this stub, so any live object, asset or
		/// not, goes to EngineLoop.DestroyNow; Unity instead refuses to destroy an asset unless
		/// this flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (obj) EngineLoop.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go) go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}
	}

	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool dontDestroyOnLoad;
		internal bool isAsset;
		bool active = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			var t = new Transform();
			t.Attach(this);
			components.ToList().ForEach(c => AddComponent(c));
			if (!EngineLoop.creatingAsset) EngineLoop.Register(this);
			else isAsset = true;
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public bool isStatic { get; set; }

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (activeInHierarchy != was) EngineLoop.ActiveChanged(this, !was);
		}

		public bool CompareTag(string t) => tag == t;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type required in r.types)
					if (GetComponent(required) == null) AddComponent(required);
			Component c;
			EngineLoop.constructing++;
			try { c = (Component)Activator.CreateInstance(type, true); }
			finally { EngineLoop.constructing--; }
			Cloner.FillDefaults(c);
			c.Attach(this);
			EngineLoop.Added(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
		public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public Component GetComponentInChildren(Type type) => GetComponentsInChildren(type, false).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			CollectChildren(this, type, includeInactive, list);
			return list.ToArray();
		}
		static void CollectChildren(GameObject go, Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			list.AddRange(go.GetComponents(type));
			foreach (Transform child in go.transform.children.ToList())
				CollectChildren(child.gameObject, type, includeInactive, list);
		}
		public T GetComponentInParent<T>() => GetComponentsInParent<T>(false).FirstOrDefault();
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var list = new List<T>();
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Messages.Send(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, object value) => BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Broadcast(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		static bool Broadcast(GameObject go, string methodName, object value)
		{
			if (!go.activeInHierarchy) return false;
			bool received = Messages.Send(go, methodName, value);
			foreach (Transform child in go.transform.children.ToList())
				received |= Broadcast(child.gameObject, methodName, value);
			return received;
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split('/');
				foreach (GameObject root in EngineLoop.SceneObjects().Where(g => g.transform.parent == null && g.name == parts[0]))
				{
					Transform t = root.transform.Find(string.Join("/", parts.Skip(1)));
					if (parts.Length == 1) t = root.transform;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return EngineLoop.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		/// <summary>
		/// A tag that is not defined gives an empty array here, and null from
		/// FindGameObjectWithTag, in this stub, unlike Unity, which throws a UnityException for an
		/// undefined tag.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => EngineLoop.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
	}

	public class Component : Object
	{
		GameObject owner;
		internal void Attach(GameObject go) { owner = go; go.components.Add(this); }

		public GameObject gameObject => owner;
		public Transform transform => owner?.transform;
		public override string name { get => owner?.name; set => owner.name = value; }
		public string tag { get => owner.tag; set => owner.tag = value; }
		public bool CompareTag(string t) => owner.CompareTag(t);

		public T GetComponent<T>() => owner.GetComponent<T>();
		public Component GetComponent(Type type) => owner.GetComponent(type);
		public Component GetComponent(string type) => owner.GetComponent(type);
		public T[] GetComponents<T>() => owner.GetComponents<T>();
		public Component[] GetComponents(Type type) => owner.GetComponents(type);
		public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => owner.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
		public T[] GetComponentsInParent<T>() => owner.GetComponentsInParent<T>(false);
		public T[] GetComponentsInParent<T>(bool includeInactive) => owner.GetComponentsInParent<T>(includeInactive);

		public void SendMessage(string methodName) => owner.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => owner.SendMessage(methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => owner.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => owner.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName) => owner.BroadcastMessage(methodName);
		public void BroadcastMessage(string methodName, object value) => owner.BroadcastMessage(methodName, value);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => owner.BroadcastMessage(methodName, options);
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => owner.BroadcastMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;
		public bool enabled
		{
			get => enabledFlag;
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				EngineLoop.EnabledChanged(this, value);
			}
		}
		public bool isActiveAndEnabled => enabledFlag && gameObject != null && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName, value == null ? 0 : 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
			return EngineLoop.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(IEnumerator routine) => EngineLoop.StopCoroutines(this, c => c.root == routine);
		public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutines(this, c => c == routine);
		public void StopCoroutine(string methodName) => EngineLoop.StopCoroutines(this, c => c.methodName == methodName);
		public void StopAllCoroutines() => EngineLoop.StopCoroutines(this, c => true);

		public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineLoop.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => EngineLoop.CancelInvoke(this, null);
		public void CancelInvoke(string methodName) => EngineLoop.CancelInvoke(this, methodName);
		public bool IsInvoking() => EngineLoop.IsInvoking(this, null);
		public bool IsInvoking(string methodName) => EngineLoop.IsInvoking(this, methodName);

		public static void print(object message) => Debug.Log(message);
	}

	// Finds and calls script methods by name, private ones included, as Unity's messages do.
	static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		public static MethodInfo Find(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (cache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition);
				if (found != null) break;
			}
			cache[key] = found;
			return found;
		}

		// Calls the method on the object; a method of no parameters takes a message with a value too.
		public static bool Call(object target, string name, object value, out object result)
		{
			result = null;
			MethodInfo m = null;
			if (value != null)
			{
				m = Find(target.GetType(), name, 1);
				if (m != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) m = null;
			}
			object[] args = null;
			if (m != null) args = new[] { value };
			else
			{
				m = Find(target.GetType(), name, 0);
				if (m == null && value == null)
				{
					m = Find(target.GetType(), name, 1);
					if (m != null) args = new object[] { m.GetParameters()[0].HasDefaultValue ? m.GetParameters()[0].DefaultValue : null };
				}
			}
			if (m == null) return false;
			try { result = m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}

		public static bool Send(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.components.ToList())
			{
				if (c.destroyed || !(c is MonoBehaviour mb)) continue;
				if (Call(c, name, value, out object result))
				{
					received = true;
					if (result is IEnumerator routine) mb.StartCoroutine(routine);
				}
			}
			return received;
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting => Time.realtimeSinceStartup < until;
	}
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal float resumeTime;
		internal bool done;
	}
}
