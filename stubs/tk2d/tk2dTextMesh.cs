// Stand-in for 2D Toolkit: tk2dTextMesh, a text drawn in a bitmap font; keeps its text and settings and estimates the size it takes.
using System.Text;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public tk2dFontData font;
	public TextAnchor anchor = TextAnchor.LowerLeft;
	/// <summary>Turns on ^ codes (^^ a caret, ^cRGBA and ^CRRGGBBAA colours) and wrapping at wordWrapWidth.</summary>
	public bool formatting;
	public int wordWrapWidth;
	/// <summary>Extra pixels between lines (negative brings them closer).</summary>
	public float LineSpacing;

	/// <summary>The string as it would be laid out: a line break where a word would pass wordWrapWidth.</summary>
	public string FormatText(string unformattedString)
	{
		if (!formatting || wordWrapWidth <= 0)
			return unformattedString;
		StringBuilder result = new StringBuilder();
		float space = Advance(' ');
		foreach (string line in unformattedString.Split('\n'))
		{
			if (result.Length > 0)
				result.Append('\n');
			float width = 0f;
			bool lineStart = true;
			foreach (string word in line.Split(' '))
			{
				float w = Measure(word);
				if (!lineStart && width + space + w > wordWrapWidth)
				{
					result.Append('\n');
					width = 0f;
				}
				else if (!lineStart)
				{
					result.Append(' ');
					width += space;
				}
				result.Append(word);
				width += w;
				lineStart = false;
			}
		}
		return result.ToString();
	}

	/// <summary>Size of the string laid out: widest line by number of lines times the line height.</summary>
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = FormatText(str).Split('\n');
		float width = 0f;
		foreach (string line in lines)
			width = Mathf.Max(width, Measure(line));
		float lineHeight = font != null ? font.lineHeight : 10f;
		return new Bounds(Vector3.zero, new Vector3(width, lines.Length * lineHeight + (lines.Length - 1) * LineSpacing, 0f));
	}

	float Measure(string s)
	{
		float width = 0f;
		for (int i = 0; i < s.Length; i++)
		{
			if (formatting && s[i] == '^' && i + 1 < s.Length)
			{
				char code = s[++i];
				if (code == '^')
					width += Advance('^');
				else
					i += code == 'C' ? 8 : code == 'c' ? 4 : 0;
			}
			else if (s[i] >= ' ')
			{
				width += Advance(s[i]);
			}
		}
		return width;
	}

	float Advance(char c)
	{
		float w;
		return font != null && font.charDict.TryGetValue(c, out w) ? w : tk2dFontData.DefaultAdvance;
	}
}
