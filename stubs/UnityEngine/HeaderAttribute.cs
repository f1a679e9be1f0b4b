// Stand-in for the Unity engine: Header, an inspector caption above a field (no effect here).
namespace UnityEngine
{
	public class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;

		public HeaderAttribute(string header) { this.header = header; }
	}
}
