// Stand-in for the Unity engine: Cursor, the mouse pointer's visibility.
namespace UnityEngine
{
	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}
}
