/*
 * Serializable record of one map's minimap placement, size, scene, doors, encounters and
 * teleporter, with a hit test in minimap space.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MapData {
	public Vector2 Position;
	public GameObject MapArea;
	public List<MapIconData> MapIcons;
	public bool IsIndoor;
	
	[ReadOnly]
	public Vector2 Size;

	[ReadOnly]
	public string SceneName;

	[ReadOnly]
	public List<DoorEntry> Doors;

	[ReadOnly]
	public List<EncounterEntry> Encounters;

	public bool HasTeleporter = false;
	[ReadOnly]
	public Vector2 TeleporterPos;

	public Vector2 GetFullPosition() {
		return MapArea.GetComponent<MapArea>().MinimapOffset + Position;
	}
	
	public bool Contains(Vector2 position) {
		Vector2 pos = GetFullPosition();
		// The rectangle is half-open: full position (10,20) with size (4,3) accepts x in [10,14)
		// and y in [20,23).
		return position.x >= pos.x && position.x < ( pos.x + this.Size.x ) && position.y >= pos.y && position.y < ( pos.y + this.Size.y );
	}
}
