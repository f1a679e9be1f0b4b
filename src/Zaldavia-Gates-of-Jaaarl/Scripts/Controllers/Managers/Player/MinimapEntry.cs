/*
 * Tracks one map's minimap state: which cells are explored, which interactables were activated,
 * the tile views and an encounter level. Init sizes the exploration array from MapData.Size and
 * sets the encounter level. After deserialization, MinimapManager.LoadGame rebuilds the MapData,
 * the tile views and the array size through InitTileViews and ValidateExploredData. Position
 * places the map on the minimap by adding its area's offset to MapData.Position.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MinimapEntry {

	public MapData MapData { get; set; }
	public MapArea MapArea { 
		get {
			return MapData.MapArea.GetComponent<MapArea>();
		}
	}
	public Vector2 Position { 
		get {
			return MapArea.MinimapOffset + MapData.Position;
		}
	}

	/// <summary>
	/// Row-major flags, one per cell, with Size.x cells per row, indexed through GetIndex.
	/// </summary>
	public bool[] Explored { get; protected set; }

	protected List<int> InteractableActivated;

	/// <summary>
	/// Not serialized, so InitTileViews rebuilds it after loading.
	/// </summary>
	[System.NonSerialized]
	private MinimapTileView[] minimapTileViews;
	public MinimapTileView[] MinimapTileViews {
		get {
			return minimapTileViews;
		}
	}

	public int EncounterLevel;

	public void Init(MapData mapData) {
		MapData = mapData;
		Explored = new bool[(int) MapData.Size.x * (int) MapData.Size.y];
		InteractableActivated = new List<int>();
		InitTileViews();
		DetermineEncounterLevel();
	}


	/// <summary>
	/// Resets EncounterLevel to the player's current spawn level. Then, for every variable-level
	/// encounter, it sums each monster's exp reward at that level, five times the reward in a
	/// champion encounter whose monster has a champion passive, rounding per monster, and adds the
	/// sum to the player's spawn exp.
	/// </summary>
	public void DetermineEncounterLevel() {
		int prevEncounterLevel = EncounterLevel;
		EncounterLevel = PlayerController.Instance.CurrentSpawnLevel;

		foreach (var ee in MapData.Encounters) {
			if (ee.IsVariableLevel) {
				int encounterExp = 0;
				foreach (var m in ee.Monsters) {
					float expMultiplier = 1.0f;
					if (ee.EncounterType == EEncounterType.Champion) {
						if (m.GetComponent<SkillManager>().GetChampionPassive() != null) {
							expMultiplier = 5.0f;
						}
					}
					encounterExp += Mathf.RoundToInt(m.GetExpReward(EncounterLevel) * expMultiplier);
				}
				PlayerController.Instance.AddSpawnExp(encounterExp);

			}
		}

		Debug.Log("SETUP ENCOUNTER LEVEL: " + MapData.SceneName + " Level " + prevEncounterLevel + " -> " + EncounterLevel);
	}

	public void InitTileViews() {
		minimapTileViews = new MinimapTileView[(int) MapData.Size.x * (int) MapData.Size.y];
	}

	/// <summary>
	/// Grows Explored when the map is larger than the saved data and copies the old flags, so cells
	/// already explored stay explored; a smaller map keeps the old array.
	/// </summary>
	public void ValidateExploredData() {
		if ((int) MapData.Size.x * (int) MapData.Size.y > Explored.Length) {
			var oldExplored = Explored;
			Explored = new bool[(int) MapData.Size.x * (int) MapData.Size.y];
			for (int i = 0; i < oldExplored.Length; i++) {
				Explored[i] = oldExplored[i];
			}
		}
	}

	/// <summary>
	/// Indices past the end of the array count as unexplored.
	/// </summary>
	public bool IsExplored(int x, int y) {
		if (GetIndex(x, y) >= Explored.Length) {
			return false;
		}
		return Explored[GetIndex(x, y)];
	}

	public bool IsExplored(Vector2 pos) {
		var index = GetIndex((int) pos.x, (int) pos.y);

		return Explored[index];
	}

	public void SetExplored(Vector2 pos) {
		Explored[GetIndex((int) pos.x, (int) pos.y)] = true;
	}

	public void ExploreAll() {
		for (int i = 0; i < Explored.Length; i++) {
			Explored[i] = true;
		}
	}

	/// <summary>
	/// Row-major: with Size.x of 4, cell (1, 2) maps to 4 * 2 + 1 = 9.
	/// </summary>
	protected int GetIndex(int x, int y) {
		return (int) MapData.Size.x * y + x;
	}

	/// <summary>
	/// A repeated ID is logged and ignored, so each ID is stored once.
	/// </summary>
	public void ActivateInteractable(int ID) {
		if (InteractableActivated.Contains(ID)) {
			Debug.LogWarning("Tried to activate Interactable of ID that was already activated! " + ID);
			return;
		}
		InteractableActivated.Add(ID);
	}

	public bool IsInteractableActivated(int ID) {
		return InteractableActivated.Contains(ID);
	}

	public bool IsFullyExplored() {
		for (int i = 0; i != Explored.Length; ++i) {
			if (!Explored[i]) {
				return false;
			}
		}
		return true;
	}
}
