// Stand-in for the Unity engine: FullScreenMode, how the game window covers the display.
namespace UnityEngine
{
	public enum FullScreenMode
	{
		ExclusiveFullScreen = 0,
		FullScreenWindow = 1,
		Windowed = 3
	}
}
