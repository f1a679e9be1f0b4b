// Stand-in for 2D Toolkit: tk2dRuntime.TileMap.ColorChannel, a tile map's colour at each tile corner (x, y from 0 to width, height).
using System.Collections.Generic;
using UnityEngine;

namespace tk2dRuntime.TileMap
{
	public class ColorChannel
	{
		Color clearColor = Color.white;
		readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

		public void Clear(Color color)
		{
			clearColor = color;
			colors.Clear();
		}

		public void SetColor(int x, int y, Color color) { colors[x * 65536 + y] = color; }

		public Color GetColor(int x, int y)
		{
			Color color;
			return colors.TryGetValue(x * 65536 + y, out color) ? color : clearColor;
		}
	}
}
