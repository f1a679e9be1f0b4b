// Stand-in for the Unity engine: Font, a dynamic font; every character is present and advances by the requested size (square glyphs).
namespace UnityEngine
{
	public class Font : Object
	{
		public Font() : this("Font") { }
		public Font(string name) { this.name = name; }

		/// <summary>The size glyphs are rendered at when no size is asked for.</summary>
		public int fontSize { get; set; } = 16;

		public bool HasCharacter(char c) { return !char.IsControl(c); }

		public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }

		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
		{
			int glyphSize = size > 0 ? size : fontSize;
			info = new CharacterInfo { advance = HasCharacter(ch) ? glyphSize : 0 };
			return HasCharacter(ch);
		}
	}
}
