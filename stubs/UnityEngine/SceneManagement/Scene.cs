// Stand-in for the Unity engine: Scene, a handle to a loaded scene (default: no scene, as for prefab assets, whose name is null).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal readonly int handle;

		internal Scene(int handle) { this.handle = handle; }

		EngineLoop.SceneInfo Info { get { EngineLoop.SceneInfo info; return EngineLoop.scenes.TryGetValue(handle, out info) ? info : null; } }
		public string name { get { return Info == null ? null : Info.name; } }
		public bool isLoaded { get { return Info != null; } }
	}
}
