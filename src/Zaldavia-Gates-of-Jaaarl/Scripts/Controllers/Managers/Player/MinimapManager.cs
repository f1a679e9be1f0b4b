/*
 * Keeps one MinimapEntry per scene, matched by scene name, and creates entries on demand. Each
 * frame while exploring, it converts the player's world position to a cell of the current entry,
 * marks that cell explored and reports a fully explored map to AchievementsManager. Entries are
 * written to and restored from save data as whole objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class MinimapManager : MonoBehaviour {

	public MinimapEntry CurrentEntry { get; set; }
	public Vector2 PlayerPosition { get; protected set; }

	public List<MinimapEntry> Entries { get; protected set; }

	public MinimapEntry GetMapEntry(string scene) {
		foreach (var entry in Entries) {
			if (entry.MapData.SceneName == scene) {
				return entry;
			}
		}
		return null;
	}

	public MinimapEntry CreateMinimapEntry(MapData data) {
		var entry = new MinimapEntry();
		entry.Init(data);
		Entries.Add(entry);
		return entry;
	}

	public void Clear() {
		Entries.Clear();
	}

	/// <summary>
	/// Entries exists only from Start onward, and lookups, saving and loading all rely on it.
	/// </summary>
	void Start() {
		Entries = new List<MinimapEntry>();
	}

	public void Update() {
		UpdatePlayerPosition();
	}

	public void UpdatePlayerPosition() {
		if (CurrentEntry != null && GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Exploring)) {
			Vector2 playerPosition = PlayerController.Instance.PlayerPosition;
			// Each minimap cell spans 480 by 320 world units: an x of 1000 gives cell 2, clamped
			// to the map's columns.
			playerPosition.x = Mathf.Clamp((int) (playerPosition.x / 480f), 0.0f, CurrentEntry.MapData.Size.x - 1);
			playerPosition.y = Mathf.Clamp((int) (playerPosition.y / 320f), 0.0f, CurrentEntry.MapData.Size.y - 1);

			PlayerPosition = playerPosition;

			// We increase and update the current visited tile area (minimap level)
			if (!CurrentEntry.IsExplored(playerPosition)) {
				CurrentEntry.SetExplored(playerPosition);

				// Checked only when a cell is newly explored, so the achievement fires on the step
				// that completes the map, not every frame.
				if (CurrentEntry.IsFullyExplored()) {
					AchievementsManager.Instance.OnMapAreaFullyExplored();
				}
			}
		}
	}

	/// <summary>
	/// Returns the existing entry for the scene, or creates and registers one.
	/// </summary>
	public MinimapEntry LoadMapData(MapData data) {
		foreach (var entry in Entries) {
			if (entry.MapData.SceneName == data.SceneName) {
				return entry;
			}
		}
		return CreateMinimapEntry(data);
	}

	public void SaveGame(SaveGameData saveGameData) {
		saveGameData.MinimapEntries.AddRange(Entries);
	}

	/// <summary>
	/// Appends the saved entries, then rebinds each to the world's MapData by scene name in place
	/// of the deserialized one, and grows Explored if the map has become larger.
	/// </summary>
	public void LoadGame(SaveGameData saveGameData) {
		Entries.AddRange(saveGameData.MinimapEntries);
		foreach (var entry in Entries) {
			entry.InitTileViews();
			// Need to rebuild some stuff after deserialization.
			entry.MapData = GameController.Instance.WorldData.GetMapDataBySceneName(entry.MapData.SceneName);
			entry.ValidateExploredData();
		}
	}

	/// <summary>
	/// Goes through LoadMapData, so it also creates an entry for every map not yet visited.
	/// </summary>
	public int CountAllExploredMaps() {
		var count = 0;
		foreach (var map in GameController.Instance.WorldData.Maps) {
			if (LoadMapData(map).IsFullyExplored()) {
				count++;
			}
		}
		UIController.Instance.Minimap.ResetPlayerPosition();
		return count;
	}
}
