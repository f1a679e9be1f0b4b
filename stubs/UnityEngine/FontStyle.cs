// Stand-in for the Unity engine: FontStyle, a text style.
namespace UnityEngine
{
	public enum FontStyle
	{
		Normal = 0
	}
}
