// Stand-in for the Unity engine: Header, an inspector caption above a field (no effect here).
namespace UnityEngine
{
	public class HeaderAttribute : PropertyAttribute
	{
		public HeaderAttribute(string header) { }
	}
}
