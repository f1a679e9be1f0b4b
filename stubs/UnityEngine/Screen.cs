// Stand-in for the Unity engine: Screen, the game window's size and mode on a fixed 1920x1080 display (SetResolution takes effect at once).
namespace UnityEngine
{
	public static class Screen
	{
		static readonly int[,] modes = { { 640, 360 }, { 800, 600 }, { 960, 540 }, { 1024, 768 }, { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };

		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

		/// <summary>The display's own mode.</summary>
		public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080 }; } }

		/// <summary>The display modes, smallest first.</summary>
		public static Resolution[] resolutions
		{
			get
			{
				var list = new Resolution[modes.GetLength(0)];
				for (int i = 0; i < list.Length; i++)
					list[i] = new Resolution { width = modes[i, 0], height = modes[i, 1] };
				return list;
			}
		}

		public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreenMode = fullscreenMode;
		}
	}
}
