/*
 * Names a minimap icon and its offset within a map.
 */
using UnityEngine;

[System.Serializable]
public class MapIconData {
	public string IconName;
	public Vector2 Offset;
}
