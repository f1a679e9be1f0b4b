// Stand-in for the Unity engine: TextMesh, 3D text drawn with a dynamic Font; it measures its text for the renderer's bounds.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		/// <summary>Glyph size in pixels; 0 means the font's own size.</summary>
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor anchor { get; set; }
		public Color color { get; set; } = Color.white;
		public float lineSpacing { get; set; } = 1f;

		/// <summary>The box the text covers in local space: 0.1 units per glyph pixel, placed by the anchor.</summary>
		internal Bounds GetLocalBounds()
		{
			string plain = Regex.Replace(text ?? "", "<[^<>]*>", "");
			string[] lines = plain.Split('\n');
			int glyphSize = fontSize > 0 ? fontSize : font != null ? font.fontSize : 16;
			const float unit = 0.1f;
			float width = 0f;
			foreach (string line in lines)
			{
				float lineWidth = 0f;
				foreach (char c in line)
				{
					CharacterInfo info;
					if (font != null && font.GetCharacterInfo(c, out info, fontSize, fontStyle))
						lineWidth += info.advance;
					else if (font == null)
						lineWidth += glyphSize;
				}
				width = Math.Max(width, lineWidth * unit);
			}
			float height = lines.Length * glyphSize * lineSpacing * unit;
			int column = (int)anchor % 3, row = (int)anchor / 3;
			float left = column == 0 ? 0f : column == 1 ? -width / 2f : -width;
			float top = row == 0 ? 0f : row == 1 ? height / 2f : height;
			return new Bounds(new Vector3(left + width / 2f, top - height / 2f, 0f), new Vector3(width, height, 0f));
		}
	}
}
