// Stand-in for the Unity engine: SystemInfo, facts about the machine (no graphics device here).
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string graphicsDeviceName { get { return "Null Device"; } }
	}
}
