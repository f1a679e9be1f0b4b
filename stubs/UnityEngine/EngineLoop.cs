// Stand-in for the Unity engine: the player loop (lifecycle messages, Start/Update/LateUpdate, coroutines, end-of-frame destroys
// and scene loads), driven by the host.
//
// Host use:
//   EngineLoop.RegisterScene("MainScene", () => { var go = new GameObject("GameController"); go.AddComponent<X>(); ... });
//   var prefab = EngineLoop.BuildAsset(() => { var go = new GameObject("Monster"); ...; return go; });   // a prefab: never awake
//   SceneManager.LoadScene("MainScene");
//   while (!EngineLoop.QuitRequested) EngineLoop.RunFrame(1f / 60f);
// One frame: pending scene loads (Awake/OnEnable of the scene's objects, then sceneLoaded), Start of not-yet-started
// behaviours, Update, coroutines, LateUpdate, then the objects passed to Destroy and the scenes passed to UnloadSceneAsync.
// Objects built inside a scene builder or BuildAsset get their Awake/OnEnable only after the builder returns (with every field set).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		/// <summary>Exceptions thrown by game scripts' lifecycle methods and coroutines (each is also logged with Debug.LogError).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }
		public static int FrameCount { get; private set; }

		internal const int DontDestroyOnLoadHandle = -1;
		internal sealed class SceneInfo { public string name; }
		internal static readonly Dictionary<int, SceneInfo> scenes = new Dictionary<int, SceneInfo> { { DontDestroyOnLoadHandle, new SceneInfo { name = "DontDestroyOnLoad" } } };
		internal static int activeScene;
		static int nextSceneHandle;
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly List<KeyValuePair<string, LoadSceneMode>> pendingLoads = new List<KeyValuePair<string, LoadSceneMode>>();
		static readonly List<int> pendingUnloads = new List<int>();

		/// <summary>Objects being built by a scene builder, BuildAsset or Instantiate: they are dormant until the build ends.</summary>
		internal sealed class BuildScope { public readonly List<GameObject> created = new List<GameObject>(); public int sceneHandle; public bool asset; }
		internal static BuildScope scope;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Object> pendingDestroys = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();

		/// <summary>For a host that boots again in the same process: every object is destroyed (without messages), and the
		/// scenes, builders, pending loads and destroys, coroutines, exceptions, quit request, game time, random seed and sceneLoaded handlers
		/// are forgotten. FrameCount goes on counting.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.isDestroyed = true;
				foreach (Component c in go.components)
					c.isDestroyed = true;
			}
			foreach (Coroutine co in coroutines)
				co.finished = true;
			objects.Clear();
			behaviours.Clear();
			pendingDestroys.Clear();
			coroutines.Clear();
			pendingLoads.Clear();
			pendingUnloads.Clear();
			sceneBuilders.Clear();
			foreach (int handle in new List<int>(scenes.Keys))
				if (handle != DontDestroyOnLoadHandle)
					scenes.Remove(handle);
			activeScene = 0;
			scope = null;
			Exceptions.Clear();
			QuitRequested = false;
			Time.time = 0f;
			Time.deltaTime = 0f;
			Time.timeScale = 1f;
			Time.levelLoadTime = 0f;
			Random.InitState(0);   // a fresh start draws the same numbers, whatever ran before
			SceneManager.ClearHandlers();
		}

		/// <summary>Unity's script execution order (a project setting, given by the host): scripts of a listed type get Start, Update
		/// and LateUpdate before (negative) or after (positive) the unlisted ones (0); equals keep their order.</summary>
		public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

		static MonoBehaviour[] Ordered()
		{
			int order;
			return behaviours.OrderBy(mb => ExecutionOrder.TryGetValue(mb.GetType(), out order) ? order : 0).ToArray();
		}

		/// <summary>Registers what a scene holds: the builder creates its GameObjects when the scene is loaded.</summary>
		public static void RegisterScene(string name, Action builder) { sceneBuilders[name] = builder; }

		/// <summary>Builds a prefab asset: objects created inside belong to no scene, never get lifecycle messages and are not found by Find.</summary>
		public static T BuildAsset<T>(Func<T> build)
		{
			BuildScope outer = scope;
			scope = new BuildScope { asset = true };
			try { return build(); }
			finally { scope = outer; }
		}

		public static void RunFrame(float deltaTime)
		{
			FrameCount++;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			var loads = pendingLoads.ToArray();
			pendingLoads.Clear();
			foreach (KeyValuePair<string, LoadSceneMode> load in loads)
				LoadNow(load.Key, load.Value);
			// The last Start pass starts nothing, so its snapshot is the started behaviours in order; behaviours that wake later
			// this frame are not started and get no Update or LateUpdate.
			MonoBehaviour[] ordered;
			bool any;
			do
			{
				any = false;
				ordered = Ordered();
				foreach (MonoBehaviour mb in ordered)
					if (!mb.started && mb.onEnabled && !mb.isDestroyed)
					{
						mb.started = any = true;
						Send(mb, Message.Start);
					}
			}
			while (any);
			RunPhase(ordered, Message.Update);
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.finished && co.lastStep != FrameCount && (co.waitingFor == null || co.waitingFor.finished))
					Step(co);
			RunPhase(ordered, Message.LateUpdate);
			while (pendingDestroys.Count > 0 || pendingUnloads.Count > 0)
			{
				Object[] doomed = pendingDestroys.ToArray();
				pendingDestroys.Clear();
				foreach (Object o in doomed)
					DestroyNow(o);
				int[] unloads = pendingUnloads.ToArray();
				pendingUnloads.Clear();
				foreach (int handle in unloads)
					UnloadNow(handle);
			}
			objects.RemoveAll(go => go.isDestroyed);
			behaviours.RemoveAll(mb => mb.isDestroyed);
		}

		static void RunPhase(MonoBehaviour[] ordered, Message message)
		{
			foreach (MonoBehaviour mb in ordered)
				if (mb.started && mb.onEnabled && !mb.isDestroyed)
					Send(mb, message);
		}

		// ---- lifecycle messages ----

		enum Message { Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy }
		static readonly Dictionary<Type, MethodInfo[]> messageCache = new Dictionary<Type, MethodInfo[]>();

		static MethodInfo[] MessagesOf(Type type)
		{
			MethodInfo[] methods;
			if (messageCache.TryGetValue(type, out methods))
				return methods;
			string[] names = Enum.GetNames(typeof(Message));
			methods = new MethodInfo[names.Length];
			for (int i = 0; i < names.Length; i++)
				for (Type t = type; t != typeof(MonoBehaviour) && methods[i] == null; t = t.BaseType)
					methods[i] = t.GetMethod(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			messageCache[type] = methods;
			return methods;
		}

		static void Send(MonoBehaviour mb, Message message)
		{
			MethodInfo method = MessagesOf(mb.GetType())[(int)message];
			if (method == null)
				return;
			try
			{
				IEnumerator routine = method.Invoke(mb, null) as IEnumerator;
				if (routine != null)
					StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogError(e);
		}

		/// <summary>Awake (once) and OnEnable for the enabled scripts of an object that is active in the hierarchy.</summary>
		static void Activate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour)
					Activate((MonoBehaviour)c);
		}

		static void Activate(MonoBehaviour mb)
		{
			if (mb.isDestroyed || !mb.gameObject.activeInHierarchy)
				return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				behaviours.Add(mb);
				Send(mb, Message.Awake);
			}
			if (mb.enabled && !mb.onEnabled && !mb.isDestroyed && mb.gameObject.activeInHierarchy)
			{
				mb.onEnabled = true;
				Send(mb, Message.OnEnable);
			}
		}

		/// <summary>OnDisable if OnEnable ran; leaving the hierarchy (deactivated or destroyed) also stops the script's coroutines.</summary>
		static void Disable(MonoBehaviour mb, bool leaving)
		{
			if (leaving)
				foreach (Coroutine co in coroutines.FindAll(co => co.owner == mb))
				{
					co.finished = true;
					coroutines.Remove(co);
				}
			if (!mb.onEnabled)
				return;
			mb.onEnabled = false;
			Send(mb, Message.OnDisable);
		}

		static bool Live(GameObject go) { return !go.dormant && !go.isAsset && !go.isDestroyed; }

		internal static void Register(GameObject go)
		{
			if (scope == null)
				go.sceneHandle = activeScene;
			else
			{
				go.dormant = true;
				go.isAsset = scope.asset;
				go.sceneHandle = scope.asset ? 0 : scope.sceneHandle;
				scope.created.Add(go);
			}
			if (!go.isAsset)
				objects.Add(go);
		}

		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour && Live(c.gameObject))
				Activate((MonoBehaviour)c);
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			if (!Live(go) || go.activeInHierarchy == wasActive)
				return;
			var tree = new List<GameObject>();
			Collect(go, tree);
			if (wasActive)
				Leave(tree);
			else
			{
				foreach (GameObject g in tree)
					if (g.activeInHierarchy)
						Activate(g);
			}
		}

		/// <summary>Every script of the objects leaves the hierarchy (see Disable).</summary>
		static void Leave(List<GameObject> tree)
		{
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour)
						Disable((MonoBehaviour)c, true);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.awoken || mb.isDestroyed)
				return;
			if (!mb.enabled)
				Disable(mb, false);
			else
				Activate(mb);
		}

		static void Collect(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform child in go.transform.children)
				Collect(child.gameObject, into);
		}

		/// <summary>Ends a build: its objects become live and the active ones get Awake/OnEnable, object by object in creation order.</summary>
		internal static void Wake(BuildScope built)
		{
			foreach (GameObject go in built.created)
				go.dormant = false;
			foreach (GameObject go in built.created)
				if (!go.isDestroyed && go.activeInHierarchy)
					Activate(go);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(owner, routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		/// <summary>Runs the coroutine to its next yield: null (or anything else) waits a frame, a Coroutine waits for it to finish,
		/// an IEnumerator runs nested.</summary>
		static void Step(Coroutine co)
		{
			co.lastStep = FrameCount;
			co.waitingFor = null;
			try
			{
				while (co.stack.Count > 0)
				{
					IEnumerator top = co.stack.Peek();
					if (!top.MoveNext())
					{
						co.stack.Pop();
						continue;
					}
					if (top.Current is IEnumerator)
					{
						co.stack.Push((IEnumerator)top.Current);
						continue;
					}
					co.waitingFor = top.Current as Coroutine;
					return;
				}
			}
			catch (Exception e) { Report(e); }
			co.finished = true;
			coroutines.Remove(co);
		}

		// ---- destroying ----

		internal static void QueueDestroy(Object obj)
		{
			if (obj != null && !pendingDestroys.Contains(obj))
				pendingDestroys.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
				return;
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go == null && component is Transform)
				go = component.gameObject;
			if (go != null)
			{
				var tree = new List<GameObject>();
				Collect(go, tree);
				Leave(tree);
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray())
						Kill(c);
				go.transform.DetachFromParent();
				foreach (GameObject g in tree)
					g.isDestroyed = true;
			}
			else if (component != null)
			{
				if (component is MonoBehaviour)
					Disable((MonoBehaviour)component, true);
				Kill(component);
				component.gameObject.components.Remove(component);
			}
			else
				obj.isDestroyed = true;
		}

		static void Kill(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.awoken && !mb.isDestroyed)
				Send(mb, Message.OnDestroy);
			c.isDestroyed = true;
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.transform.root.gameObject.sceneHandle = DontDestroyOnLoadHandle;
		}

		// ---- finding ----

		/// <summary>Live objects of the loaded scenes (not prefab assets), in creation order.</summary>
		internal static List<GameObject> SceneObjects() { return objects.FindAll(go => !go.isDestroyed); }

		/// <summary>Active GameObjects, or the components of the given type on active GameObjects.</summary>
		internal static List<Object> FindObjects(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && !c.isDestroyed)
						found.Add(c);
			}
			return found;
		}

		// ---- scenes ----

		internal static void QueueLoad(string name, LoadSceneMode mode) { pendingLoads.Add(new KeyValuePair<string, LoadSceneMode>(name, mode)); }

		internal static void QueueUnload(int handle)
		{
			if (scenes.ContainsKey(handle) && !pendingUnloads.Contains(handle))
				pendingUnloads.Add(handle);
		}

		static void LoadNow(string name, LoadSceneMode mode)
		{
			Action builder;
			if (!sceneBuilders.TryGetValue(name, out builder))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered with EngineLoop.RegisterScene.");
				return;
			}
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in SceneObjects())
					if (go.transform.parent == null && go.sceneHandle != DontDestroyOnLoadHandle)
						DestroyNow(go);
				foreach (int handle in new List<int>(scenes.Keys))
					if (handle != DontDestroyOnLoadHandle)
						scenes.Remove(handle);
			}
			int sceneHandle = ++nextSceneHandle;
			scenes[sceneHandle] = new SceneInfo { name = name };
			if (mode == LoadSceneMode.Single || !scenes.ContainsKey(activeScene))
				activeScene = sceneHandle;
			BuildScope outer = scope;
			scope = new BuildScope { sceneHandle = sceneHandle };
			BuildScope built = scope;
			try { builder(); }
			catch (Exception e) { Report(e); }
			finally { scope = outer; }
			Wake(built);
			Time.levelLoadTime = Time.time;
			try { SceneManager.RaiseSceneLoaded(new Scene(sceneHandle), mode); }
			catch (Exception e) { Report(e); }
		}

		static void UnloadNow(int handle)
		{
			if (!scenes.ContainsKey(handle))
				return;
			foreach (GameObject go in SceneObjects())
				if (go.transform.parent == null && go.sceneHandle == handle)
					DestroyNow(go);
			scenes.Remove(handle);
			if (activeScene == handle)
				activeScene = 0;
			if (activeScene == 0)
				foreach (int other in scenes.Keys)
					if (other != DontDestroyOnLoadHandle)
					{
						activeScene = other;
						break;
					}
		}
	}
}
