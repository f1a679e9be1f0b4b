// Stand-in for the Unity engine: Resolution, a display mode (its size in pixels).
namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}
}
