// Not Unity API: the player loop of the Unity stand-in, which the host (examples/Host) and the tests drive.
// Step runs one frame (scene loads, Start, FixedUpdate with physics, Update, Invoke, coroutines,
// LateUpdate, end of frame, destroy queue); scene builders and assets are registered by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class EngineLoop
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Behaviour> awakePending = new List<Behaviour>();
		static readonly HashSet<Behaviour> awakened = new HashSet<Behaviour>();
		static readonly HashSet<Behaviour> started = new HashSet<Behaviour>();
		static readonly HashSet<Behaviour> enabledCalled = new HashSet<Behaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static readonly List<Action> nextFrame = new List<Action>();
		static readonly List<(string name, bool additive)> sceneLoads = new List<(string, bool)>();
		static int building;
		internal static int constructing;
		internal static bool creatingAsset;
		static float fixedAccumulator;
		static GameObject mousePressed;

		/// <summary>Every error and exception logged since the last Reset.</summary>
		public static readonly List<string> Errors = new List<string>();
		/// <summary>Names of the scenes loaded since the last Reset, in order.</summary>
		public static readonly List<string> LoadedScenes = new List<string>();
		public static int frameCount { get; private set; }

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time, repeat;
		}

		// ---- registration by the host ----
		public static void RegisterScene(string name, Action builder) => scenes[name] = builder;
		public static void RegisterAsset(string path, Object asset) => assets[path] = asset;
		internal static Object FindAsset(string path) => assets.TryGetValue(path, out Object o) ? o : null;
		internal static bool HasScene(string name) => scenes.ContainsKey(name);

		/// <summary>Builds objects as a scene would hold them: Awake and OnEnable run once the builder is done.</summary>
		public static void Build(Action builder)
		{
			building++;
			try { builder(); }
			finally { building--; }
			if (building == 0) RunAwakes();
		}

		/// <summary>Makes a prefab: an object tree that is an asset, not in the scene, to be instantiated.</summary>
		public static GameObject CreatePrefab(string name, Action<GameObject> fill)
		{
			bool was = creatingAsset;
			creatingAsset = true;
			try
			{
				var go = new GameObject(name);
				fill?.Invoke(go);
				return go;
			}
			finally { creatingAsset = was; }
		}

		/// <summary>Forgets every object, scene, asset, time and input state: a fresh start for a test.</summary>
		public static void Reset()
		{
			objects.Clear(); awakePending.Clear(); awakened.Clear(); started.Clear(); enabledCalled.Clear();
			coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); scenes.Clear(); assets.Clear();
			sceneLoads.Clear(); nextFrame.Clear(); Errors.Clear(); LoadedScenes.Clear();
			building = 0; creatingAsset = false; fixedAccumulator = 0; frameCount = 0; mousePressed = null;
			Time.Reset(); Input.Reset(); Screen.Reset(); Application.Reset(); SceneManagement.SceneManager.Reset();
			Physics2D.Reset(); Resources.Reset(); AndroidJavaObject.calls.Clear();
			resetHandlers?.Invoke();
		}
		/// <summary>Stand-ins of other libraries hook their own static state here.</summary>
		public static event Action resetHandlers;

		internal static IEnumerable<GameObject> SceneObjects() => objects.Where(o => !o.destroyed).ToList();

		internal static void Register(GameObject go) => objects.Add(go);

		internal static void ParentChanged(GameObject go)
		{
			Transform p = go.transform.parent;
			bool asset = p != null && p.gameObject.isAsset;
			if (asset == go.isAsset) return;
			foreach (Transform t in Tree(go.transform))
			{
				t.gameObject.isAsset = asset;
				if (asset) objects.Remove(t.gameObject);
				else if (!objects.Contains(t.gameObject)) objects.Add(t.gameObject);
			}
		}

		static IEnumerable<Transform> Tree(Transform t)
		{
			yield return t;
			foreach (Transform c in t.children.ToList())
				foreach (Transform d in Tree(c)) yield return d;
		}

		// ---- lifecycle ----
		internal static void Added(Component c)
		{
			if (!(c is Behaviour b) || c.gameObject.isAsset) return;
			if (c.gameObject.activeInHierarchy)
			{
				awakePending.Add(b);
				if (building == 0 && constructing == 0) RunAwakes();
			}
		}

		internal static void RunAwakes()
		{
			while (awakePending.Count > 0)
			{
				var list = awakePending.ToList();
				awakePending.Clear();
				foreach (Behaviour b in list) if (!b.destroyed && !b.gameObject.isAsset && b.gameObject.activeInHierarchy && !awakened.Contains(b)) Awaken(b);
				foreach (Behaviour b in list) if (!b.destroyed && b.isActiveAndEnabled && awakened.Contains(b)) CallEnable(b);
			}
		}

		static void Awaken(Behaviour b)
		{
			awakened.Add(b);
			Call(b, "Awake");
		}

		static void CallEnable(Behaviour b)
		{
			if (enabledCalled.Contains(b)) return;
			enabledCalled.Add(b);
			Call(b, "OnEnable");
		}

		static void CallDisable(Behaviour b)
		{
			if (!enabledCalled.Remove(b)) return;
			Call(b, "OnDisable");
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (go.isAsset) return;
			var behaviours = Tree(go.transform).SelectMany(t => t.gameObject.components.OfType<Behaviour>()).ToList();
			if (nowActive)
			{
				foreach (Behaviour b in behaviours) if (b.gameObject.activeInHierarchy && !awakened.Contains(b)) awakePending.Add(b);
				foreach (Behaviour b in behaviours) if (b.gameObject.activeInHierarchy && awakened.Contains(b)) awakePending.Add(b);
				if (building == 0) RunAwakes();
			}
			else
			{
				foreach (Behaviour b in behaviours)
				{
					if (b.gameObject.activeInHierarchy) continue;
					CallDisable(b);
					if (b is MonoBehaviour mb) StopCoroutines(mb, c => true);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b, bool value)
		{
			if (b.gameObject == null || !b.gameObject.activeInHierarchy || b.gameObject.isAsset) return;
			if (value)
			{
				if (!awakened.Contains(b)) { awakePending.Add(b); if (building == 0) RunAwakes(); }
				else CallEnable(b);
			}
			else CallDisable(b);
		}

		internal static object Call(Behaviour b, string method)
		{
			if (!(b is MonoBehaviour)) return null;
			Messages.Call(b, method, null, out object result);
			if (result is IEnumerator routine && !b.destroyed) ((MonoBehaviour)b).StartCoroutine(routine);
			return result;
		}

		// ---- the frame ----
		/// <summary>Runs one frame of the given real length in seconds.</summary>
		public static void Step(float seconds = 1f / 60f)
		{
			frameCount++;
			Time.Advance(seconds);
			LoadPendingScenes();
			foreach (Action a in nextFrame.ToList()) { nextFrame.Remove(a); a(); }
			RunAwakes();
			RunStarts();
			fixedAccumulator += Time.deltaTime;
			float frameDelta = Time.deltaTime;
			int steps = 0;
			// Fixed steps per frame are capped at 8 here, and whatever is still owed after that is
			// dropped (the reset below); Unity instead limits catch-up through
			// Time.maximumDeltaTime. Example with fixedDeltaTime 0.02: Step(0.5f) owes 25 steps
			// and runs 8. A ninth is still due, so steps reaches 9 and the remaining 0.34 s is
			// discarded.
			while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0 && steps++ < 8)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.SetDelta(Time.fixedDeltaTime);
				RunStarts();
				ForEach("FixedUpdate");
				Physics2D.Simulate(Time.fixedDeltaTime);
				ResumeCoroutines(w => w is WaitForFixedUpdate);
			}
			if (steps > 8) fixedAccumulator = 0;
			Time.SetDelta(frameDelta);
			RunStarts();
			MouseEvents();
			ForEach("Update");
			foreach (Animation a in Object.FindObjectsOfType<Animation>()) a.Advance(Time.deltaTime);
			RunInvokes();
			ResumeCoroutines(w => w == null || w is WaitForSeconds || w is IEnumerator || w is Coroutine);
			ForEach("LateUpdate");
			ResumeCoroutines(w => w is WaitForEndOfFrame);
			RunDestroyQueue();
			Input.EndFrame();
		}

		/// <summary>Runs frames for the given time.</summary>
		public static void Run(float seconds, float frame = 1f / 60f)
		{
			for (float t = 0; t < seconds - 1e-6f; t += frame) Step(frame);
		}

		// OnMouseDown/Drag/Up go to the collider under the mouse as the main camera sees it
		static void MouseEvents()
		{
			Camera camera = Camera.main;
			if (camera == null) return;
			if (Input.GetMouseButtonDown(0))
			{
				Collider2D under = Physics2D.OverlapPoint(camera.ScreenToWorldPoint(Input.mousePosition));
				mousePressed = under ? under.gameObject : null;
				if (mousePressed) Messages.Send(mousePressed, "OnMouseDown", null);
			}
			else if (mousePressed && Input.GetMouseButton(0)) Messages.Send(mousePressed, "OnMouseDrag", null);
			if (mousePressed && Input.GetMouseButtonUp(0))
			{
				Messages.Send(mousePressed, "OnMouseUp", null);
				mousePressed = null;
			}
		}

		static void RunStarts()
		{
			foreach (Behaviour b in Live().ToList())
			{
				if (started.Contains(b) || !b.isActiveAndEnabled || !awakened.Contains(b) || b.destroyed) continue;
				started.Add(b);
				Call(b, "Start");
			}
		}

		static IEnumerable<Behaviour> Live()
		{
			foreach (GameObject go in objects.ToList())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToList())
						if (c is Behaviour b && !b.destroyed && b.enabled) yield return b;
		}

		static void ForEach(string method)
		{
			foreach (Behaviour b in Live().ToList())
				if (!b.destroyed && b.isActiveAndEnabled && started.Contains(b)) Call(b, method);
		}

		// an answer from outside the game (a device, a service) arrives at the start of the next frame
		internal static void NextFrame(Action a) => nextFrame.Add(a);

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(c); return; }
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { Finish(c); return; }
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
				c.waitFor = current;
				if (current is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
		}

		static bool Ready(Coroutine c)
		{
			switch (c.waitFor)
			{
				case WaitForSeconds _: return Time.time >= c.resumeTime - 1e-5f;
				case CustomYieldInstruction y: return !y.keepWaiting;
				case Coroutine other: return other.done;
				case AsyncOperation op: return op.isDone;
				default: return true;
			}
		}

		static void ResumeCoroutines(Func<object, bool> phase)
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.done || c.owner.destroyed || !phase(c.waitFor is CustomYieldInstruction || c.waitFor is AsyncOperation ? null : c.waitFor)) continue;
				if (!Ready(c)) continue;
				Advance(c);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList()) Finish(c);
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + delay, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method) => invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		internal static bool IsInvoking(MonoBehaviour owner, string method) => invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));

		static void RunInvokes()
		{
			foreach (InvokeEntry i in invokes.OrderBy(i => i.time).ToList())
			{
				if (!invokes.Contains(i) || Time.time < i.time - 1e-5f) continue;
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.repeat > 0) i.time += i.repeat; else invokes.Remove(i);
				if (!Messages.Call(i.owner, i.method, null, out _))
					Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
			}
		}

		// ---- Destroy ----
		internal static void QueueDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.time + delay));

		static void RunDestroyQueue()
		{
			foreach (var entry in destroyQueue.ToList())
			{
				if (Time.time < entry.time - 1e-5f) continue;
				destroyQueue.Remove(entry);
				if (entry.obj) DestroyNow(entry.obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go)
			{
				foreach (Transform t in Tree(go.transform).Reverse().ToList()) DestroyOne(t.gameObject);
				go.transform.parent?.children.Remove(go.transform);
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				if (c is Behaviour b) { CallDisable(b); if (awakened.Contains(b)) Call(b, "OnDestroy"); Forget(b); }
				c.destroyed = true;
			}
			else obj.destroyed = true;
		}

		static void DestroyOne(GameObject go)
		{
			foreach (Behaviour b in go.components.OfType<Behaviour>().ToList()) CallDisable(b);
			foreach (Behaviour b in go.components.OfType<Behaviour>().ToList()) { if (awakened.Contains(b)) Call(b, "OnDestroy"); Forget(b); }
			foreach (Component c in go.components) c.destroyed = true;
			go.destroyed = true;
			objects.Remove(go);
		}

		static void Forget(Behaviour b)
		{
			awakened.Remove(b); started.Remove(b); enabledCalled.Remove(b);
			if (b is MonoBehaviour mb) { StopCoroutines(mb, c => true); CancelInvoke(mb, null); }
		}

		// ---- scenes ----
		internal static void QueueSceneLoad(string name, bool additive) => sceneLoads.Add((name, additive));

		static void LoadPendingScenes()
		{
			if (sceneLoads.Count == 0) return;
			var loads = sceneLoads.ToList();
			sceneLoads.Clear();
			foreach (var (name, additive) in loads)
			{
				if (!additive)
					foreach (GameObject root in objects.Where(o => o.transform.parent == null && !o.dontDestroyOnLoad).ToList())
						DestroyNow(root);
				Build(scenes[name]);
				LoadedScenes.Add(name);
				SceneManagement.SceneManager.Loaded(name, additive);
				foreach (GameObject go in objects.Where(o => o.activeInHierarchy).ToList())
					Messages.Send(go, "OnLevelWasLoaded", SceneManagement.SceneManager.BuildIndex(name));
			}
		}
	}
}
