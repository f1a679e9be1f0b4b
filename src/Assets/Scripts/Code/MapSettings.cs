/*
 * Per-scene component that loads MainScene when started without a GameController, picks the level
 * music, and points the minimap at this scene's entry.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MapSettings : MonoBehaviour {
	public AudioClip BGM;
	public float BGMVolume = 1f;
	public MapData MapData;
	public WorldData WorldData;

	[ReadOnly]
	public int ID;
	[ReadOnly]
	public int NodeCounter;

	void Start() {
		if (GameController.Instance == null) {
			GameController.CameFromScene = SceneManager.GetActiveScene().name;
			SceneManager.LoadScene("MainScene");
			return;
		}
		
		// Level music is left alone while the intro track plays; otherwise this map's BGM is used,
		// falling back to its MapArea's.
		if (AudioController.Instance.CurrentLevelBGM != AudioController.Instance.Intro) {
			if(BGM != null) {
				GameController.Instance.Audio.PlayLevelBGM(BGM, BGMVolume);
			} else {
				GameController.Instance.Audio.PlayLevelBGM(MapData.MapArea.GetComponent<MapArea>().BGM, MapData.MapArea.GetComponent<MapArea>().BGMVolume);
			}
		}
	}

	public void UpdateMinimap() {
		// The entry for the current scene is reused if it exists, so one is created only on the
		// first visit.
		MinimapEntry entry = PlayerController.Instance.Minimap.GetMapEntry(GameController.Instance.CurrentSceneName);
		if(entry == null) {
			entry = PlayerController.Instance.Minimap.CreateMinimapEntry(MapData);
		}

		PlayerController.Instance.Minimap.CurrentEntry = entry;
	}
}
