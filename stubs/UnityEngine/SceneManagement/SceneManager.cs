// Stand-in for the Unity engine: SceneManager, loading and unloading the scenes registered with EngineLoop.RegisterScene.
using System;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>Raised after a loaded scene's objects got Awake/OnEnable and before their Start.</summary>
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		internal static void ClearHandlers() { sceneLoaded = null; }

		internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			if (sceneLoaded != null)
				sceneLoaded(scene, mode);
		}

		/// <summary>Loads the scene at the start of the next frame. Single unloads every other scene (DontDestroyOnLoad objects stay).</summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { EngineLoop.QueueLoad(sceneName, mode); }

		/// <summary>Destroys the scene's objects and unloads it at the end of the current frame.</summary>
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			EngineLoop.QueueUnload(GetSceneByName(sceneName).handle);
			return new AsyncOperation();
		}

		public static Scene GetActiveScene() { return new Scene(EngineLoop.activeScene); }

		public static Scene GetSceneByName(string name)
		{
			foreach (var pair in EngineLoop.scenes)
				if (pair.Value.name == name && pair.Key != EngineLoop.DontDestroyOnLoadHandle)
					return new Scene(pair.Key);
			return new Scene(0);
		}

		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded || scene.handle == EngineLoop.DontDestroyOnLoadHandle)
				return false;
			EngineLoop.activeScene = scene.handle;
			return true;
		}
	}
}
