// Stand-in for the Unity engine's player loop, written for this project: the host (the example or a
// test) builds a scene's objects, then steps frames. Messages reach the scripts' private methods by
// reflection, the most derived declaration only, as Unity calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<string> sceneNames = new List<string>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		static int building;
		static bool inFrame;
		static float fixedTime;

		internal class Invocation {
			public MonoBehaviour owner;
			public string method;
			public float at;
		}

		/// <summary>The scene now loaded (set by LoadLevel).</summary>
		public static string LoadedScene { get; internal set; } = "";
		/// <summary>Set when a script calls Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Registers a scene: its build index is the order of registration, and the builder
		/// creates its objects when it loads. An unknown name loads an empty scene.</summary>
		public static void AddScene(string name, Action builder = null) {
			if (!sceneNames.Contains(name)) sceneNames.Add(name);
			builders[name] = builder;
		}
		internal static int SceneIndex(string name) { return sceneNames.IndexOf(name); }
		internal static string SceneName(int index) { return index >= 0 && index < sceneNames.Count ? sceneNames[index] : index.ToString(); }

		/// <summary>Forgets every object, queued call and in-memory setting, as when the game is closed
		/// (PlayerPrefs are read again from their file).</summary>
		public static void Reset() {
			foreach (GameObject go in objects) {
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear(); destroyQueue.Clear(); coroutines.Clear(); invokes.Clear(); pending.Clear(); loads.Clear();
			builders.Clear(); sceneNames.Clear();
			Physics.contacts.Clear();
			LoadedScene = ""; QuitRequested = false; fixedTime = 0;
			Time.Reset(); Input.Reset(); PlayerPrefs.cache = null; Debug.lines.Clear(); GUI.drawn.Clear();
			AudioSource.playedAtPoint.Clear(); AudioListener.volume = 1f; QualitySettings.shadowDistance = 20f;
		}

		/// <summary>Wakes every component added since the last frame (Awake, then OnEnable), in the
		/// order they were added, as a scene load does. Step calls it first.</summary>
		public static void AwakeAll() {
			while (pending.Count > 0) {
				MonoBehaviour mb = pending[0];
				pending.RemoveAt(0);
				Wake(mb);
			}
		}

		internal static void Added(MonoBehaviour mb) {
			if (inFrame && building == 0) Wake(mb); else pending.Add(mb);
		}

		static void Wake(MonoBehaviour mb) {
			if (mb.destroyed || mb.awoken || !mb.gameObject.activeInHierarchy) return;
			mb.awoken = true;
			Send(mb, "Awake");
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
		}

		/// <summary>An object just became active: its behaviours wake or are enabled again.</summary>
		internal static void WakeTree(GameObject go, bool enable) {
			foreach (Transform t in go.transform.Tree().ToArray()) {
				if (!t.gameObject.activeInHierarchy) continue;
				foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>().ToArray()) {
					if (pending.Contains(mb) && (building > 0 || !inFrame)) continue;
					if (!mb.awoken) { pending.Remove(mb); Wake(mb); }
					else if (enable && mb.enabled) Send(mb, "OnEnable");
				}
			}
		}

		/// <summary>Runs one frame: fixed steps, Start, Update, invokes, coroutines, LateUpdate, OnGUI,
		/// then destroys and scene loads queued during the frame.</summary>
		public static void Step(float seconds = 1f / 60f) {
			inFrame = true;
			try {
				AwakeAll();
				Time.BeginFrame(seconds);
				foreach (MonoBehaviour mb in Live()) {
					if (!mb.started && mb.enabled && mb.gameObject.activeInHierarchy) {
						mb.started = true;
						object result = Send(mb, "Start");
						if (result is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
					}
				}
				fixedTime += seconds * Time.timeScale;
				while (fixedTime >= Time.fixedDeltaTime && Time.timeScale > 0f) {
					fixedTime -= Time.fixedDeltaTime;
					float frameDelta = Time.deltaTime;
					Time.deltaTime = Time.fixedDeltaTime;
					Broadcast("FixedUpdate");
					Physics.SendTriggers();
					Time.deltaTime = frameDelta;
				}
				Broadcast("Update");
				foreach (Invocation call in invokes.Where(i => i.at <= Time.time).ToArray()) {
					invokes.Remove(call);
					if (call.owner != null) Call(call.owner, call.method, true);
				}
				foreach (Coroutine co in coroutines.ToArray()) {
					if (co.owner == null || !co.owner.gameObject.activeInHierarchy) co.done = true;
					if (co.Ready()) co.Advance();
				}
				coroutines.RemoveAll(c => c.done);
				Broadcast("LateUpdate");
				GUI.drawn.Clear();
				KeyCode[] keys = Input.PressedThisFrame();
				foreach (KeyCode key in keys) {
					Event.current = new Event { isKey = true, keyCode = key };
					Broadcast("OnGUI");
				}
				if (keys.Length == 0) {
					Event.current = new Event();
					Broadcast("OnGUI");
				}
				DestroyQueued();
				foreach (AsyncOperation op in loads.ToArray()) {
					if (op.allowSceneActivation) {
						loads.Remove(op);
						Load(op.sceneName);
						op.isDone = true;
					}
				}
				Input.EndFrame();
				Screen.EndFrame();
			} finally {
				inFrame = false;
			}
		}

		/// <summary>Steps frames for the given time.</summary>
		public static void Run(float seconds, float frame = 1f / 60f) {
			for (float t = 0; t < seconds - 1e-4f; t += frame) Step(frame);
		}

		static IEnumerable<MonoBehaviour> Live() {
			return objects.ToArray().SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray())
				.Where(mb => !mb.destroyed && mb.awoken);
		}

		static void Broadcast(string message) {
			foreach (MonoBehaviour mb in Live()) {
				if (mb.enabled && mb.started && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, message);
			}
		}

		/// <summary>Sends a message to every behaviour of an object, as the host does for animation
		/// events and collisions.</summary>
		public static void Send(GameObject target, string message, params object[] args) {
			foreach (MonoBehaviour mb in target.components.OfType<MonoBehaviour>().ToArray()) {
				if (!mb.destroyed && mb.awoken) Send(mb, message, args);
			}
		}

		internal static object Send(MonoBehaviour mb, string message, params object[] args) {
			return Call(mb, message, false, args);
		}

		/// <summary>Calls the most derived method of that name, private ones of base classes included;
		/// only an Invoke logs a missing one. A parameterless method takes a message that has arguments.</summary>
		static object Call(MonoBehaviour mb, string name, bool invoke, params object[] args) {
			Type type = mb.GetType();
			if (!methods.TryGetValue((type, name), out MethodInfo method)) {
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType) {
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name).OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
				}
				methods[(type, name)] = method;
			}
			if (method == null) {
				if (invoke) Debug.LogError("Trying to Invoke method: " + type.Name + "." + name + " couldn't be called.");
				return null;
			}
			int count = method.GetParameters().Length;
			try {
				return method.Invoke(mb, count == 0 ? null : args.Take(count).ToArray());
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static void DestroyQueued() {
			while (destroyQueue.Count > 0) {
				Object obj = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(obj);
			}
		}

		static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			if (obj is GameObject go) {
				foreach (Transform t in go.transform.Tree().Reverse().ToArray()) {
					foreach (Component c in t.gameObject.components.ToArray()) DestroyComponent(c);
					t.gameObject.destroyed = true;
					objects.Remove(t.gameObject);
				}
				go.transform.parentTransform?.children.Remove(go.transform);
			} else if (obj is Component c) {
				DestroyComponent(c);
				c.owner.components.Remove(c);
			} else {
				obj.destroyed = true;
			}
		}

		static void DestroyComponent(Component c) {
			if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) {
				if (mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnDisable");
				Send(mb, "OnDestroy");
			}
			c.destroyed = true;
		}

		/// <summary>Destroys the scene's objects except those kept by DontDestroyOnLoad, builds the new
		/// scene, wakes it and sends OnLevelWasLoaded to every object.</summary>
		internal static void Load(string name) {
			foreach (GameObject go in objects.ToArray()) {
				if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
			}
			coroutines.RemoveAll(c => c.owner == null);
			invokes.RemoveAll(i => i.owner == null);
			LoadedScene = name;
			if (builders.TryGetValue(name, out Action builder) && builder != null) {
				building++;
				try { builder(); } finally { building--; }
			}
			AwakeAll();
			int index = SceneIndex(name);
			foreach (MonoBehaviour mb in Live()) {
				if (mb.gameObject.activeInHierarchy && mb.enabled) Send(mb, "OnLevelWasLoaded", index);
			}
		}
	}
}
