// Stand-in for the Unity engine: Time, the game clock advanced by EngineLoop.RunFrame.
namespace UnityEngine
{
	public static class Time
	{
		/// <summary>Scaled seconds since start.</summary>
		public static float time { get; internal set; }
		/// <summary>Scaled length of the current frame (frame length * timeScale).</summary>
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		/// <summary>Scaled seconds since the last scene load finished.</summary>
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		internal static float levelLoadTime;
	}
}
