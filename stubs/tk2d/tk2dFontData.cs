// Stand-in for 2D Toolkit: tk2dFontData, a bitmap font: the characters it has (with their advance widths) and its line height.
using System.Collections.Generic;
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
	/// <summary>Used where a text has no font or its font lacks a character.</summary>
	public const float DefaultAdvance = 6f;

	public float lineHeight = 10f;
	/// <summary>Character code to advance width in pixels; holds printable ASCII and Latin-1 until content says otherwise.</summary>
	public Dictionary<int, float> charDict = new Dictionary<int, float>();

	public tk2dFontData()
	{
		for (int c = 32; c < 256; c++)
		{
			if (c < 127 || c >= 160)
				charDict[c] = DefaultAdvance;
		}
	}
}
