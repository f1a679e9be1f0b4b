using System.Collections.Generic;
using UnityEngine;

public class AchievementsManager
{
	// How much of each counts for its achievement: game data that the code does not hold, so picked.
	private const int ComboHitsRequired = 10;
	private const int DamageInOneHitRequired = 1000;
	private const int HatchedMonsterTypesRequired = 20;
	private const int MonsterArmySizeRequired = 10;
	private const int PerfectChampionsRequired = 10;
	private const int ExploredMapAreasRequired = 10;

	private const string MapRegionsFullyExplored = "MapRegionsFullyExplored";

	private readonly HashSet<AchievementID> unlocked = new HashSet<AchievementID>();

	public static AchievementsManager Instance
	{
		get { return GameController.Instance.AchievementsManager; }
	}

	public void UnlockAchievement(AchievementID achievement)
	{
		if (achievement != AchievementID.None && unlocked.Add(achievement))
		{
			Debug.Log("Achievement unlocked: " + achievement);
		}
	}

	public void OnFlagSet(string flag)
	{
		UnlockAchievement(AchievementsData.GetAchievementForFlag(flag));
	}

	public void OnMonsterHatched()
	{
		UnlockAchievement(AchievementID.HatchMonster);
	}

	public void OnMonsterShifted()
	{
		UnlockAchievement(AchievementID.ShiftMonster);
	}

	public void OnMonsterEvolved()
	{
		UnlockAchievement(AchievementID.EvolveMonster);
	}

	public void OnMonsterArmyRewardClaimed()
	{
		UnlockAchievement(AchievementID.ReceiveMonsterArmyReward);
	}

	public void OnMonsterArmyGrown()
	{
		if (ProgressManager.Instance.MonsterArmy.Count >= MonsterArmySizeRequired)
		{
			UnlockAchievement(AchievementID.GrowMonsterArmy);
		}
	}

	public void OnComboIncreased(int hitCounter)
	{
		if (hitCounter >= ComboHitsRequired && CombatController.Instance.CurrentMonster.BelongsToPlayer)
		{
			UnlockAchievement(AchievementID.ComboHits);
		}
	}

	public void OnDamageDealt(int damage)
	{
		if (damage >= DamageInOneHitRequired && CombatController.Instance.CurrentMonster.BelongsToPlayer)
		{
			UnlockAchievement(AchievementID.DamageInOneHit);
		}
	}

	public void OnItemAcquired(InventoryItem item)
	{
		if (item.Egg != null && item.Egg.BaseName == "TanukiEgg")
		{
			UnlockAchievement(AchievementID.ReceiveTanukiEgg);
		}
	}

	public void OnEquipmentUpgraded()
	{
		UnlockAchievement(AchievementID.UpgradeEquipment);
	}

	public void OnEnteredHiddenTransition()
	{
		UnlockAchievement(AchievementID.FindHiddenTransition);
	}

	public void OnCombatEnded()
	{
		if (CombatController.Instance.CombatResult.StarsGained >= 5)
		{
			UnlockAchievement(AchievementID.FiveStarBattle);
		}
	}

	public void OnKeeperRankChanged()
	{
		if (PlayerController.Instance.Rank.GetKeeperRank() == EKeeperRank.KeeperMaster)
		{
			UnlockAchievement(AchievementID.KeeperMaster);
		}
	}

	public void OnMapAreaFullyExplored()
	{
		ProgressManager.Instance.SetInt(MapRegionsFullyExplored, ProgressManager.Instance.GetInt(MapRegionsFullyExplored) + 1);
		CheckExploredMapsForAchievement();
	}

	public void CheckExploredMapsForAchievement()
	{
		if (ProgressManager.Instance.GetInt(MapRegionsFullyExplored) >= ExploredMapAreasRequired)
		{
			UnlockAchievement(AchievementID.ExploreMapAreas);
		}
	}

	public void CheckPerfectedChampionsForAchievement()
	{
		if (ProgressManager.Instance.CountPerfectChampionScores() >= PerfectChampionsRequired)
		{
			UnlockAchievement(AchievementID.PerfectChampions);
		}
	}

	// The evolved monster is already counted as hatched (MonsterManager.AddMonsterByPrefab), so evolvedFrom changes nothing.
	public void CheckHatchedMonsterTypesForAchievement(Monster evolvedFrom = null)
	{
		if (PlayerController.Instance.Monsters.CountHatchedMonsterTypes() >= HatchedMonsterTypesRequired)
		{
			UnlockAchievement(AchievementID.HatchMonsterTypes);
		}
	}
}
