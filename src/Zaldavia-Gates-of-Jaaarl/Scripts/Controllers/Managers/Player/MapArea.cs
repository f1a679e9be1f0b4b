/*
 * Scene component describing a map area: minimap offset and color, depth offset, music and volume,
 * effect layer and encounter chance, with GetName returning Name through Utils.LocalizeString.
 */
using UnityEngine;

public class MapArea : MonoBehaviour {

	public Vector2 MinimapOffset;
	public string Name;
	public Color MinimapColor;
	public float ZOffset;
	public AudioClip BGM;
	public float BGMVolume = 1.0f;
	public int ForegroundLayer = (int) EEffectLayer.ObjectForeground;
	public float TanukiEncounterChance = 0.03f;

	public string GetName() {
		return Utils.LocalizeString(this.Name, true);
	}
}
