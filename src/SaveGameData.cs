/*
 * Holds one save's player, monster and progression state as a serializable data class with no
 * logic of its own. Collections start empty and scalars take language defaults, except
 * SelectedIndex, so a newly built instance is ready to fill field by field.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
[Serializable]
public class SaveGameData
{
    /// <summary>
    /// The version is kept as a string and also as four separate integers, so parts can be compared
    /// numerically.
    /// </summary>
    public string GameVersion = string.Empty;
    public int GameVersionMajor;
    public int GameVersionMinor;
    public int GameVersionPatch;
    public int GameVersionBuild;
    public string CurrentSceneName;
    public Vector3 Position;
    public int Direction;
    public bool IsInWater;
    public int Gold;
    public string PlayerName;
    public Vector2 Velocity;
    public Vector2 StreamVelocity;
    public PlayerPhysics.CollisionInfo CollisionInfo;
    /// <summary>
    /// Initialized inline so a fresh instance has empty lists rather than null.
    /// </summary>
    public List<InventoryItem> Inventory = new List<InventoryItem>();
    /// <summary>
    /// A monster's grouping is recorded by which of these three lists holds its entry.
    /// </summary>
    public List<MonsterSaveGameData> ActiveMonster = new List<MonsterSaveGameData>();
    public List<MonsterSaveGameData> InactiveMonster = new List<MonsterSaveGameData>();
    public List<MonsterSaveGameData> FarmMonsters = new List<MonsterSaveGameData>();
    /// <summary>
    /// Starts at -1 rather than the default 0, which keeps it distinct from the first list index.
    /// </summary>
    public int SelectedIndex = -1;
    public List<MonsterTeam> MonsterTeams = new List<MonsterTeam>();
    public List<MinimapEntry> MinimapEntries = new List<MinimapEntry>();
    public List<string> ProgressionBools = new List<string>();
    public Dictionary<string, int> ProgressionInts = new Dictionary<string, int>();
    public List<EncounterData> RecentEncounters = new List<EncounterData>();
    public List<EncounterShiftData> EncountersShiftData = new List<EncounterShiftData>();
    public List<ChampionScore> ChampionScores = new List<ChampionScore>();
    public List<MonsterData> MonsterDatabase = new List<MonsterData>();
    public List<MonsterArmyEntry> MonsterArmy = new List<MonsterArmyEntry>();
    public int CurrentSpawnLevel;
    public int CurrentSpawnExp;
    public int CharacterVisuals;
    public bool UsedDoubleJump;
    public bool UsedFlyingAction;
    public int PlayerRespawnerId;
    public int FamiliarIndex;
    public int MonsterTeamCounter;
    public int ChampionsKilled;
    public int MonsterArmyRewardsClaimed;
    public int DisplayedMonsterArmyStrength;
}
