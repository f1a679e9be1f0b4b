// Stand-in for 2D Toolkit: tk2dTileMapData, where a tile map starts in the world and how big its tiles are.
using System;
using UnityEngine;

[Serializable]
public class tk2dTileMapData
{
	public Vector3 tileOrigin;
	public Vector3 tileSize = new Vector3(16f, 16f, 0f);
}
