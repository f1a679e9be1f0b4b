// Stand-in for the Unity engine: CharacterInfo, a font glyph's metrics.
namespace UnityEngine
{
	public struct CharacterInfo
	{
		public int advance { get; set; }
	}
}
