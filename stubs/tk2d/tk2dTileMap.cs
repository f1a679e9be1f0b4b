// Stand-in for 2D Toolkit: tk2dTileMap, a grid of tile ids per layer from an origin, with a colour per tile corner and the tiles' sprite collection.
using System.Collections.Generic;
using tk2dRuntime.TileMap;
using UnityEngine;

public class tk2dTileMap : MonoBehaviour
{
	public int width;
	public int height;
	public tk2dTileMapData data = new tk2dTileMapData();
	/// <summary>The collection whose definitions the tile ids index.</summary>
	public tk2dSpriteCollectionData SpriteCollectionInst;
	public ColorChannel ColorChannel = new ColorChannel();

	readonly Dictionary<int, int[]> layers = new Dictionary<int, int[]>();

	/// <summary>Puts a tile id (-1 for none) at x, y of a layer.</summary>
	public void SetTile(int x, int y, int layer, int tile)
	{
		int[] tiles;
		if (!layers.TryGetValue(layer, out tiles) || tiles.Length != width * height)
		{
			tiles = new int[width * height];
			for (int i = 0; i < tiles.Length; i++)
				tiles[i] = -1;
			layers[layer] = tiles;
		}
		tiles[y * width + x] = tile;
	}

	/// <summary>The tile id at x, y of a layer, or -1 outside the map or where none is.</summary>
	public int GetTile(int x, int y, int layer)
	{
		int[] tiles;
		if (x < 0 || y < 0 || x >= width || y >= height || !layers.TryGetValue(layer, out tiles) || tiles.Length != width * height)
			return -1;
		return tiles[y * width + x];
	}

	/// <summary>The tile id under a world position (tiles of data.tileSize laid from data.tileOrigin).</summary>
	public int GetTileIdAtPosition(Vector3 position, int layer)
	{
		return GetTile(Mathf.FloorToInt((position.x - data.tileOrigin.x) / data.tileSize.x), Mathf.FloorToInt((position.y - data.tileOrigin.y) / data.tileSize.y), layer);
	}

	/// <summary>Rebuilds the meshes from tiles and colours; nothing is drawn here, so there is nothing to rebuild.</summary>
	public void Build() { }
}
