/*
 * Holds game progression: named flags and counters, a capped list of recently solved encounters, a
 * capped list of recent encounters with their monster shifts, champion scores, per-monster records
 * and monster army entries. Awake creates all collections, Clear empties them and can seed default
 * counters, and LoadGame appends saved data onto them, so Clear should come first. Both encounter
 * lists are newest-first: entries are inserted at index 0 and the last one is dropped when full.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct EncounterData
{
	public string MapName;
	public int EncounterId;

	public EncounterData(string mapName, int encounterId)
	{
		MapName = mapName;
		EncounterId = encounterId;
	}
}
[Serializable]
public struct EncounterShiftData
{
	public string MapName;
	public int EncounterId;
	public int Monster1Shift;
	public int Monster2Shift;
	public int Monster3Shift;

	public EncounterShiftData(string mapName, int encounterId, int monster1Shift, int monster2Shift, int monster3Shift)
	{
		MapName = mapName;
		EncounterId = encounterId;
		Monster1Shift = monster1Shift;
		Monster2Shift = monster2Shift;
		Monster3Shift = monster3Shift;
	}
}
public class ProgressManager : MonoBehaviour
{
	/// <summary>
	/// Caps for the solved and recent encounter lists; reaching a cap drops the oldest entry.
	/// </summary>
	public static int MaxSolvedEncounter = 3;
	public static int MaxRecentEncounters = 25;

	#region serialized fields
	/// <summary>
	/// A name's presence in Bools means that flag is true; there are no false entries.
	/// </summary>
	protected List<string> Bools;
	protected Dictionary<string, int> Ints;
	protected List<EncounterData> SolvedEncounters;

	public static ProgressManager Instance
	{ get { return GameController.Instance.ProgressManager; } }

	public int ChampionsKilled { get; set; }

	public List<ChampionScore> ChampionScores
	{ get; set; }

	public List<MonsterData> MonsterDatabase { get; set; }

	public List<MonsterArmyEntry> MonsterArmy { get; set; }

	public int MonsterArmyRewardsClaimed { get; set; }

	public int DisplayedMonsterArmyStrength { get; set; }

	public List<EncounterShiftData> RecentEncounters
	{ get; set; }

	public void Awake()
	{
		Bools = new List<string>();
		Ints = new Dictionary<string, int>();
		ChampionScores = new List<ChampionScore>();
		MonsterDatabase = new List<MonsterData>();
		SolvedEncounters = new List<EncounterData>();
		RecentEncounters = new List<EncounterShiftData>();
		MonsterArmy = new List<MonsterArmyEntry>();

	}
	#endregion
	public void Clear(bool addDefaultValues = true)
	{
		Bools.Clear();
		Ints.Clear();
		SolvedEncounters.Clear();
		RecentEncounters.Clear();
		ChampionScores.Clear();
		MonsterDatabase.Clear();
		MonsterArmy.Clear();
		MonsterArmyRewardsClaimed = 0;
		DisplayedMonsterArmyStrength = 0;

		if (addDefaultValues)
		{
			// Seeded only here, so Clear(false) leaves Ints empty and LoadGame can add saved keys
			// without a duplicate-key exception.
			Ints.Add("BlueCavePlatform1", 3);
			Ints.Add("BlueCavePlatform2", 2);
			Ints.Add("BlueCavePlatform3", 1);
		}
	}

	#region monster data
	public bool HasMonterEntry(int id)
	{
		foreach (MonsterData monsterData in MonsterDatabase)
		{
			if (monsterData.MonsterId == id)
			{
				return true;
			}
		}
		return false;
	}
	public MonsterData GetMonsterData(int id)
	{
		foreach (MonsterData monsterData in MonsterDatabase)
		{
			if (monsterData.MonsterId == id)
			{
				return monsterData;
			}
		}
		// An unknown id falls back to the first entry; with an empty database the index throws
		// ArgumentOutOfRangeException.
		return MonsterDatabase[0];
	}
	#endregion

	#region experience
	public void AddExpMonsterArmy(int experience)
	{
		// Only entries below GameController.LevelCap gain experience, and at most one level per
		// call, with the surplus kept. Example: needed 100 and 130 reached gives one level and 30
		// left; exactly 100 does not level, since the test is strict.
		for (int i = 0; i < MonsterArmy.Count; i++)
		{
			MonsterArmyEntry entry = MonsterArmy[i];
			if (entry.Level < GameController.LevelCap)
			{
				entry.Experience += experience;
				int needed = Monster.CalculateNeededExperience(entry.Level);
				if (entry.Experience > needed)
				{
					entry.Experience -= needed;
					entry.Level++;
				}
				// The modified copy is written back into the list.
				MonsterArmy[i] = entry;
			}
		}
	}
	#endregion

	#region encounters
	public void AddSolvedEncounter(string mapName, int encounterId)
	{
		// remove from recent encounters
		for (int i = RecentEncounters.Count - 1; i >= 0; i--)
		{
			// Scans from the end and removes one match, the oldest, since new entries go to index
			// 0.
			if (RecentEncounters[i].MapName == mapName && RecentEncounters[i].EncounterId == encounterId)
			{
				RecentEncounters.RemoveAt(i);
				break;
			}
		}

		// drop the oldest solved encounter and insert the new one at the top
		if (SolvedEncounters.Count >= MaxSolvedEncounter)
		{
			SolvedEncounters.RemoveAt(SolvedEncounters.Count - 1);
		}
		SolvedEncounters.Insert(0, new EncounterData(mapName, encounterId));
	}
	public void AddRecentEncounter(string mapName, int encounterId, EShift monster1Shift, EShift monster2Shift, EShift monster3Shift)
	{
		// insert recent encounter at the top
		if (RecentEncounters.Count >= MaxRecentEncounters)
		{
			RecentEncounters.RemoveAt(RecentEncounters.Count - 1);
		}
		RecentEncounters.Insert(0, new EncounterShiftData(mapName, encounterId, (int)monster1Shift, (int)monster2Shift, (int)monster3Shift));
	}
	public bool GetRecentEncounter(string mapName, int encounterId, out EncounterShiftData encounterData)
	{
		// Scans from index 0, so the newest match wins when several exist.
		foreach (EncounterShiftData data in RecentEncounters)
		{
			if (data.MapName == mapName && data.EncounterId == encounterId)
			{
				encounterData = data;
				return true;
			}
		}
		encounterData = default(EncounterShiftData);
		return false;
	}
	public bool ContainsSolvedEncounter(string mapName, int encounterId)
	{
		foreach (EncounterData data in SolvedEncounters)
		{
			if (data.MapName == mapName && data.EncounterId == encounterId)
			{
				return true;
			}
		}
		return false;
	}
	public void ResetRecentlySolvedEncounters()
	{
		SolvedEncounters.Clear();
	}
	#endregion


	public void SetBool(string name, bool value = true)
	{
		// An empty name is ignored; setting true notifies AchievementsManager on every call, even
		// when the flag is already set.
		if (name == string.Empty)
		{
			return;
		}
		if (value)
		{
			AchievementsManager.Instance.OnFlagSet(name);

			if (!Bools.Contains(name))
			{
				Bools.Add(name);
			}
		}
		else
		{
			Bools.Remove(name);
		}
	}
	public void SetInt(string name, int value)
	{
		if (!Ints.ContainsKey(name))
		{
			Ints.Add(name, value);
		}
		else
		{
			Ints[name] = value;
		}
	}
	public bool GetBool(string name)
	{
		return Bools.Contains(name);
	}
	public int GetInt(string name)
	{
		if (Ints.ContainsKey(name))
		{
			return Ints[name];
		}
		else
		{
			// Missing keys read as 0, so a stored 0 and an absent key look the same.
			return 0;
		}
	}

	#region champions
	public int GetChampionScore(Monster champion)
	{
		for (int i = 0; i < ChampionScores.Count; i++)
		{
			if (ChampionScores[i].ChampionId == champion.ID)
			{
				return ChampionScores[i].Score;
			}
		}
		// A champion with no record reports a score of 1.
		return 1;
	}
	public int GetChampionPoints(Monster champion)
	{
		for (int i = 0; i < ChampionScores.Count; i++)
		{
			if (ChampionScores[i].ChampionId == champion.ID)
			{
				return ChampionScores[i].Points;
			}
		}
		return 0;
	}
	public bool WasChampionKilled(Monster champion)
	{
		for (int i = 0; i < ChampionScores.Count; i++)
		{
			if (ChampionScores[i].ChampionId == champion.ID)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Score and points are maxed independently: stored 3 and 100 combined with 4 and 80 give 4 and
	/// 100. ChampionScore is a struct, so the copy is written back.
	/// </summary>
	public void ChampionKilled(Monster champion, int score, int points)
	{
		bool found = false;
		for (int i = 0; i < ChampionScores.Count; i++)
		{
			ChampionScore championScore = ChampionScores[i];
			if (championScore.ChampionId == champion.ID)
			{
				championScore.Score = Mathf.Max(ChampionScores[i].Score, score);
				championScore.Points = Mathf.Max(ChampionScores[i].Points, points);
				ChampionScores[i] = championScore;
				found = true;
				break;
			}
		}
		if (!found)
		{
			ChampionScore newChampionScore;
			newChampionScore.ChampionId = champion.ID;
			newChampionScore.Score = score;
			newChampionScore.Points = points;
			ChampionScores.Add(newChampionScore);
		}
	}
	#endregion

	#region monster database
	/// <summary>
	/// Appends an empty record with an empty ReceivedItems list when the monster is unknown, so
	/// callers always get a valid index; EncounteredMonster relies on this side effect alone.
	/// </summary>
	private int GetMonsterDataIndex(Monster monster)
	{
		for (int i = 0; i < MonsterDatabase.Count; i++)
		{
			if (MonsterDatabase[i].MonsterId == monster.ID)
			{
				return i;
			}
		}
		MonsterData monsterData = new MonsterData();
		monsterData.MonsterId = monster.ID;
		monsterData.ReceivedItems = new List<BaseItem>();
		MonsterDatabase.Add(monsterData);
		return MonsterDatabase.Count - 1;
	}
	public void EncounteredMonster(Monster monster)
	{
		GetMonsterDataIndex(monster);
	}
	public void ReceiveItemFromMonster(Monster monster, BaseItem item)
	{
		int monsterIndex = GetMonsterDataIndex(monster);
		// Each item is stored once; repeats are skipped using List.Contains equality.
		if (!MonsterDatabase[monsterIndex].ReceivedItems.Contains(item))
		{
			MonsterDatabase[monsterIndex].ReceivedItems.Add(item);
		}
	}
	public void HatchMonster(Monster monster)
	{
		int monsterIndex = GetMonsterDataIndex(monster);
		MonsterData data = MonsterDatabase[monsterIndex];
		data.Hatched = true;
		MonsterDatabase[monsterIndex] = data;
	}
	#endregion

	/// <summary>
	/// SolvedEncounters goes into saveGameData.RecentEncounters and RecentEncounters into
	/// EncountersShiftData; LoadGame reads them back by the same mapping.
	/// </summary>
	public void SaveGame(SaveGameData saveGameData)
	{
		saveGameData.ProgressionBools.AddRange(Bools);
		foreach (KeyValuePair<string, int> entry in Ints)
		{
			saveGameData.ProgressionInts.Add(entry.Key, entry.Value);
		}

		saveGameData.RecentEncounters.AddRange(SolvedEncounters);
		saveGameData.EncountersShiftData.AddRange(RecentEncounters);
		saveGameData.ChampionScores.AddRange(ChampionScores);
		saveGameData.MonsterDatabase.AddRange(MonsterDatabase);
		saveGameData.MonsterArmy.AddRange(MonsterArmy);
		saveGameData.MonsterArmyRewardsClaimed = MonsterArmyRewardsClaimed;
		saveGameData.DisplayedMonsterArmyStrength = DisplayedMonsterArmyStrength;
	}
	/// <summary>
	/// Appends rather than replaces; Ints.Add throws ArgumentException for a key already present,
	/// such as the seeded defaults after Clear(). Null lists are skipped, but ProgressionBools,
	/// ProgressionInts and RecentEncounters are read without a null check.
	/// </summary>
	public void LoadGame(SaveGameData saveGameData)
	{
		Bools.AddRange(saveGameData.ProgressionBools);
		foreach (KeyValuePair<string, int> entry in saveGameData.ProgressionInts)
		{
			Ints.Add(entry.Key, entry.Value);
		}

		SolvedEncounters.AddRange(saveGameData.RecentEncounters);
		if (saveGameData.EncountersShiftData != null)
		{
			RecentEncounters.AddRange(saveGameData.EncountersShiftData);
		}
		if (saveGameData.ChampionScores != null)
		{
			ChampionScores.AddRange(saveGameData.ChampionScores);
		}
		if (saveGameData.MonsterDatabase != null)
		{
			MonsterDatabase.AddRange(saveGameData.MonsterDatabase);
		}
		if (saveGameData.MonsterArmy != null)
		{
			MonsterArmy.AddRange(saveGameData.MonsterArmy);
		}
		MonsterArmyRewardsClaimed = saveGameData.MonsterArmyRewardsClaimed;
		DisplayedMonsterArmyStrength = saveGameData.DisplayedMonsterArmyStrength;
	}
	public int CountPerfectChampionScores()
	{
		int count = 0;
		for (int i = 0, icount = ChampionScores.Count; i != icount; i++)
		{
			// Counts records whose best score equals 5.
			if (ChampionScores[i].Score == 5)
			{
				count++;
			}
		}
		return count;
	}
}
