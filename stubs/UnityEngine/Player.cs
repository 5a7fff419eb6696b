// Stand-in for the work of Unity's player around the game's code: the frame loop, object lifetime and
// messages, coroutines, Invoke, scene loading, prefabs (engine stand-in, not the real engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Player
	{
		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Animator> animators = new List<Animator>();
		internal static readonly List<Renderer> renderers = new List<Renderer>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		internal static bool _quitRequested;
		static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
		// While > 0 (a scene, a copy or placeholders being built) components wait in _pending for Awake/OnEnable.
		internal static int _loading;
		static readonly List<Component> _pending = new List<Component>();
		// While > 0, new GameObjects are prefabs (assets).
		internal static int _buildingPrefab;
		static int _loadIndex = -1;
		static AsyncOperation _loadOp;
		static string _resourcesRoot;

		internal sealed class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float repeat;
		}

		internal static void Step()
		{
			SendVisibility();
			Time._frameCount++;
			Time._unscaledDeltaTime = Engine.frameDelta;
			// Unity clamps deltaTime to Time.maximumDeltaTime, which also bounds how many
			// FixedUpdate steps one frame runs; here neither the frame's deltaTime nor the
			// fixed-step catch-up loop below is capped, so one long step runs every fixed step it
			// covers.
			Time._deltaTime = Engine.frameDelta * Time.timeScale;
			Time._time += Time._deltaTime;
			Time._unscaledTime += Engine.frameDelta;
			// In Unity realtimeSinceStartup follows the wall clock, while here it grows only by
			// the frame step and so moves exactly as unscaled time does.
			Time._realtime += Engine.frameDelta;
			Input.NextFrame();
			LoadPendingScene();
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb._dead && mb._on && !mb._started) {
					mb._started = true;
					Send(mb, "Start");
				}
			float dt = Time._deltaTime;
			Time._deltaTime = Time.fixedDeltaTime;
			while (Time.fixedDeltaTime > 0f && Time._fixedTime + Time.fixedDeltaTime <= Time._time) {
				Time._fixedTime += Time.fixedDeltaTime;
				SendAll("FixedUpdate");
			}
			Time._deltaTime = dt;
			SendAll("Update");
			RunCoroutines(false);
			RunInvokes();
			foreach (Animator a in animators.ToArray())
				if (!a._dead)
					a.Advance(Time._deltaTime);
			SendAll("LateUpdate");
			// Unity calls OnGUI several times a frame, at least once to lay out and once to
			// repaint; here each enabled, started script gets a single OnGUI call per frame.
			SendAll("OnGUI");
			RunCoroutines(true);
			List<KeyValuePair<Object, float>> due = _destroyQueue.FindAll(d => d.Value <= Time._time);
			_destroyQueue.RemoveAll(d => d.Value <= Time._time);
			foreach (KeyValuePair<Object, float> d in due)
				DestroyNow(d.Key);
			behaviours.RemoveAll(b => b._dead);
			animators.RemoveAll(a => a._dead);
			renderers.RemoveAll(r => r._dead);
			gameObjects.RemoveAll(g => g._dead);
			coroutines.RemoveAll(c => c._done);
			if (_quitRequested)
				Engine.Quit();
		}

		internal static void Reset()
		{
			DestroyAll();
			gameObjects.Clear();
			behaviours.Clear();
			animators.Clear();
			renderers.Clear();
			coroutines.Clear();
			invokes.Clear();
			_destroyQueue.Clear();
			_pending.Clear();
			scenes.Clear();
			prefabBuilders.Clear();
			prefabs.Clear();
			_loading = _buildingPrefab = 0;
			_loadIndex = -1;
			_loadOp = null;
			_quitRequested = false;
		}

		// ---- lifetime ----

		internal static void Register(GameObject go)
		{
			if (_buildingPrefab > 0)
				go._isAsset = true;
			else
				go._scene = SceneManager._active;
			gameObjects.Add(go);
		}

		internal static void Register(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
				behaviours.Add(mb);
			if (c is Animator)
				animators.Add((Animator)c);
			if (c is Renderer)
				renderers.Add((Renderer)c);
		}

		internal static bool IsLive(GameObject go)
		{
			return !go._dead && !go._isAsset && go.activeInHierarchy;
		}

		internal static void CollectTree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go._transform._children.ToArray())
				CollectTree(child.gameObject, list);
		}

		internal static void RefreshTree(GameObject go)
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(go, tree);
			foreach (GameObject g in tree)
				foreach (Component c in g._components.ToArray())
					Refresh(c);
		}

		// Brings a component in line with its object's state: Awake on first activation, OnEnable and
		// OnDisable as it turns on and off; deactivation stops its coroutines.
		internal static void Refresh(Component c)
		{
			if (c._dead)
				return;
			GameObject go = c._gameObject;
			bool active = !go._isAsset && go.activeInHierarchy;
			Behaviour b = c as Behaviour;
			MonoBehaviour mb = c as MonoBehaviour;
			if (b != null && b._on && (!active || !b._enabled)) {
				b._on = false;
				Send(mb, "OnDisable");
			}
			if (!active) {
				if (mb != null)
					StopCoroutines(mb, co => true);
				return;
			}
			if (_loading > 0) {
				if (!_pending.Contains(c))
					_pending.Add(c);
				return;
			}
			if (!c._awoken) {
				c._awoken = true;
				Send(mb, "Awake");
				if (c._dead || !go.activeInHierarchy)
					return;
			}
			if (b != null && b._enabled && !b._on) {
				b._on = true;
				Send(mb, "OnEnable");
			}
		}

		internal static void WakePending()
		{
			while (_loading == 0 && _pending.Count > 0) {
				Component[] batch = _pending.ToArray();
				_pending.Clear();
				foreach (Component c in batch)
					Refresh(c);
			}
		}

		internal static void DestroyLater(Object obj, float time)
		{
			_destroyQueue.Add(new KeyValuePair<Object, float>(obj, time));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj._dead)
				return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null) {
				List<GameObject> tree = new List<GameObject>();
				CollectTree(go, tree);
				foreach (GameObject g in tree)
					foreach (Component gc in g._components.ToArray())
						TurnOff(gc);
				foreach (GameObject g in tree)
					foreach (Component gc in g._components.ToArray())
						if (gc._awoken && !gc._dead)
							Send(gc as MonoBehaviour, "OnDestroy");
				foreach (GameObject g in tree) {
					foreach (Component gc in g._components)
						Kill(gc);
					g._dead = true;
				}
				if (go._transform._parent != null)
					go._transform._parent._children.Remove(go._transform);
			} else if (c is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			} else if (c != null) {
				TurnOff(c);
				if (c._awoken)
					Send(c as MonoBehaviour, "OnDestroy");
				Kill(c);
				c._gameObject._components.Remove(c);
			} else
				obj._dead = true;
		}

		static void TurnOff(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && b._on) {
				b._on = false;
				Send(c as MonoBehaviour, "OnDisable");
			}
		}

		static void Kill(Component c)
		{
			c._dead = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) {
				StopCoroutines(mb, co => true);
				invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
			}
		}

		internal static void DestroyAll()
		{
			foreach (GameObject go in gameObjects.ToArray())
				if (!go._dead && go._transform._parent == null) {
					if (go._isAsset)
						go._dead = true;
					else
						DestroyNow(go);
				}
		}

		// ---- Resources and scenes ----

		internal static string resourcesRoot
		{
			get {
				if (Engine.resourcesFolder != null)
					return Engine.resourcesFolder;
				if (_resourcesRoot == null)
					foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory }) {
						for (DirectoryInfo d = new DirectoryInfo(start); d != null && _resourcesRoot == null; d = d.Parent)
							if (Directory.Exists(Path.Combine(d.FullName, "Resources")) && Directory.Exists(Path.Combine(d.FullName, "src")))
								_resourcesRoot = Path.Combine(d.FullName, "Resources");
						if (_resourcesRoot != null)
							break;
					}
				return _resourcesRoot;
			}
		}

		internal static GameObject GetPrefab(string path)
		{
			GameObject go;
			if (prefabs.TryGetValue(path, out go) && go)
				return go;
			Func<GameObject> build;
			if (!prefabBuilders.TryGetValue(path, out build))
				return null;
			_buildingPrefab++;
			try {
				go = build();
			} finally {
				_buildingPrefab--;
			}
			if (go == null)
				return null;
			List<GameObject> tree = new List<GameObject>();
			CollectTree(go, tree);
			foreach (GameObject g in tree)
				g._isAsset = true;
			RefreshTree(go);
			go.name = path.Substring(path.LastIndexOf('/') + 1);
			prefabs[path] = go;
			return go;
		}

		internal static int SceneIndex(string name)
		{
			return scenes.FindIndex(s => s.Key == name);
		}

		internal static AsyncOperation RequestLoad(int index, string label, bool async)
		{
			if (index < 0 || index >= scenes.Count) {
				Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			_loadIndex = index;
			_loadOp = async ? new AsyncOperation() : null;
			return _loadOp;
		}

		// A requested scene loads at the start of the next frame: every root not kept by
		// DontDestroyOnLoad is destroyed, then the scene's builder runs and its objects wake.
		static void LoadPendingScene()
		{
			if (_loadIndex < 0)
				return;
			if (_loadOp != null && !_loadOp.allowSceneActivation)
				return;
			int index = _loadIndex;
			AsyncOperation op = _loadOp;
			_loadIndex = -1;
			_loadOp = null;
			foreach (GameObject go in gameObjects.ToArray())
				if (!go._dead && !go._isAsset && go._transform._parent == null && go._scene != SceneManager.dontDestroyScene)
					DestroyNow(go);
			SceneManager.NewScene(scenes[index].Key);
			_loading++;
			try {
				scenes[index].Value();
			} catch (Exception e) {
				Debug.LogException(e);
			} finally {
				_loading--;
			}
			WakePending();
			if (op != null)
				op._isDone = true;
		}

		// ---- messages ----

		// A method by name, of any access, declared by the type or its bases below MonoBehaviour.
		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			MethodInfo found;
			if (_methods.TryGetValue((type, name, parameters), out found))
				return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition) {
						found = m;
						break;
					}
			_methods[(type, name, parameters)] = found;
			return found;
		}

		static bool Send(MonoBehaviour mb, string name, params object[] args)
		{
			if (mb == null)
				return false;
			MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
			if (m == null)
				return false;
			Call(mb, m, args);
			return true;
		}

		internal static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try {
				IEnumerator routine = m.Invoke(mb, args) as IEnumerator;
				if (routine != null)
					StartCoroutine(mb, routine, null);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			} catch (ArgumentException e) {
				Debug.LogException(e);
			}
		}

		static void SendAll(string name)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb._dead && mb._on && mb._started)
					Send(mb, name);
		}

		// The last frame's rendering, done as a frame begins so that it follows what the host did between
		// frames (input that Unity handles within a frame, before it renders): OnBecameVisible to the
		// scripts of a renderer's object as it comes into an enabled camera's view, OnBecameInvisible as it
		// leaves it or its object turns off.
		static void SendVisibility()
		{
			Camera[] cameras = null;
			foreach (Renderer r in renderers.ToArray()) {
				// Worked out only where a script hears it.
				if (r._dead || !r._gameObject._components.Exists(HearsVisibility))
					continue;
				if (cameras == null)
					cameras = Camera.allCameras;
				bool visible = IsLive(r._gameObject) && r.IsSeen(cameras);
				if (visible == (r._visibleId == r.GetInstanceID()))
					continue;
				r._visibleId = visible ? r.GetInstanceID() : 0;
				foreach (Component c in r._gameObject._components.ToArray())
					if (!c._dead)
						Send(c as MonoBehaviour, visible ? "OnBecameVisible" : "OnBecameInvisible");
			}
		}

		static bool HearsVisibility(Component c)
		{
			return c is MonoBehaviour && (FindMethod(c.GetType(), "OnBecameVisible", 0) ?? FindMethod(c.GetType(), "OnBecameInvisible", 0)) != null;
		}

		internal static void SendToLive(string name, params object[] args)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb._dead && mb._awoken && IsLive(mb._gameObject))
					Send(mb, name, args);
		}

		// To every MonoBehaviour of an active object, enabled or not; a method taking one parameter
		// receives value.
		internal static bool SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			if (IsLive(go))
				foreach (Component c in go._components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb._dead)
						continue;
					Type t = mb.GetType();
					MethodInfo m = hasValue ? FindMethod(t, name, 1) ?? FindMethod(t, name, 0) : FindMethod(t, name, 0);
					if (m == null && FindMethod(t, name, 1) != null) {
						Debug.LogError("Failed to call function " + name + " of class " + t.Name + "\nCalling function " + name + " with no parameters but the function requires 1.");
						received = true;
						continue;
					}
					if (m == null)
						continue;
					received = true;
					Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
				}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
			return received;
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (owner._dead || !IsLive(owner._gameObject)) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { _owner = owner, _routine = routine, _method = method };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in coroutines)
				if (ReferenceEquals(co._owner, owner) && match(co))
					co._done = true;
		}

		static void Advance(Coroutine co)
		{
			bool more;
			try {
				more = co._routine.MoveNext();
			} catch (Exception e) {
				Debug.LogException(e);
				more = false;
			}
			if (!more || co._done) {
				co._done = true;
				return;
			}
			object y = co._routine.Current;
			co._wait = y;
			co._yieldFrame = Time._frameCount;
			if (y is WaitForSeconds)
				co._resumeTime = Time._time + ((WaitForSeconds)y)._seconds;
			else if (y is IEnumerator && !(y is CustomYieldInstruction))
				co._wait = StartCoroutine(co._owner, (IEnumerator)y, null);
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co._wait;
			if (w is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame)
				return false;
			if (w is Coroutine)
				return ((Coroutine)w)._done;
			if (Time._frameCount <= co._yieldFrame)
				return false;
			if (w is WaitForSeconds)
				return Time._time >= co._resumeTime;
			if (w is CustomYieldInstruction)
				return !((CustomYieldInstruction)w).keepWaiting;
			if (w is AsyncOperation)
				return ((AsyncOperation)w).isDone;
			if (w is WWW)
				return ((WWW)w).isDone;
			// Any value not handled above, such as null or WaitForFixedUpdate, resumes after the
			// next frame's Update; Unity resumes a WaitForFixedUpdate right after the physics step
			// and FixedUpdate instead.
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			// A few passes, so a routine waiting for one that has just ended goes on in the same frame.
			for (int pass = 0; pass < 8; pass++) {
				bool advanced = false;
				foreach (Coroutine co in coroutines.ToArray()) {
					if (co._done || !Ready(co, endOfFrame))
						continue;
					if (co._owner._dead || !IsLive(co._owner._gameObject)) {
						co._done = true;
						continue;
					}
					Advance(co);
					advanced = true;
				}
				if (!advanced || endOfFrame)
					break;
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, method = method, time = Time._time + time, repeat = repeat });
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in invokes.ToArray()) {
				if (!invokes.Contains(inv) || inv.time > Time._time)
					continue;
				if (inv.repeat >= 0f)
					inv.time += inv.repeat;
				else
					invokes.Remove(inv);
				MethodInfo m = FindMethod(inv.owner.GetType(), inv.method, 0);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
				else
					Call(inv.owner, m, null);
			}
		}
	}
}
