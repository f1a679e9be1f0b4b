// Stand-in for the Unity engine: FullScreenMode, how the game window covers the display.
namespace UnityEngine
{
	public enum FullScreenMode
	{
		ExclusiveFullScreen = 0,
		FullScreenWindow = 1,
		MaximizedWindow = 2,
		Windowed = 3
	}
}
