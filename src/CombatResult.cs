/*
 * Scores a finished combat for the player. During the fight, ActionStarted, ActionDamageStarted,
 * TriggerDotDamage and OnEndPlayerTurn build up turn counts, weakness hits, damage over time and a
 * running average of player health, and ComboMeter raises ComboCounter. Reset zeroes these
 * tallies; without it they carry over into the next fight. CalculateResult combines the tallies
 * with the live CombatController state into five point parts. It then derives a star count from 1
 * to 6 and the loot, gold and infinity rewards that follow from it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class CombatResult
{
	/// <summary>
	/// Sum of the acting monster's level for every action. CalculateResult divides it by
	/// totalActionsCount, which gives a level average weighted by how often each monster acted.
	/// </summary>
	private int totalLevelCount;

	private int totalActionsCount;

	/// <summary>
	/// Counts OnEndPlayerTurn calls. The first call is skipped, and later calls set the divisor of
	/// the running health average.
	/// </summary>
	private int healthinessTurnCount;

	public int EnemyDifficulty { get; set; }

	public int TurnsPlayed { get; set; }

	public int MonsterActed { get; set; }

	public int TurnPoints { get; set; }

	public int MonsterHealthiness { get; set; }

	public float MonsterHealthinessPercent { get; set; }

	public int TotalPoints { get; set; }

	public int StarsGained { get; set; }

	public int InfinityLevelIncrease { get; set; }

	public float PreExecutionDamage { get; set; }

	public float ExecutionDamage { get; set; }

	public float ExecutionPercent { get; set; }

	public float WeaknessExploitCount { get; set; }

	public int ComboCounter { get; set; }

	public int BuffPoints { get; set; }

	public int ExecutionPoints { get; set; }

	public float DotDamageCount { get; set; }

	public float RareLootChance { get; protected set; }

	public float DoubleRareLootChance { get; protected set; }

	public float DoubleCommonLootChance { get; protected set; }

	public float GoldBonus { get; protected set; }

	public void Reset()
	{
		TurnsPlayed = 0;
		MonsterActed = 0;
		totalLevelCount = 0;
		totalActionsCount = 0;
		// Starts at full health (1), so a fight that ends before any average is taken scores full
		// healthiness.
		MonsterHealthinessPercent = 1f;
		healthinessTurnCount = 0;
		ExecutionDamage = 0f;
		WeaknessExploitCount = 0f;
		ComboCounter = 0;
		DotDamageCount = 0f;
	}

	public void TriggerDotDamage(Monster monster, float multiplier)
	{
		if (!monster.BelongsToPlayer)
		{
			// Counts only when the monster is not player-owned, and at half weight in the infinity
			// arena.
			DotDamageCount += multiplier * ((!CombatController.Instance.CurrentEncounter.IsInfinityArena) ? 1f : 0.5f);
		}
	}

	public void ActionStarted(Monster monster)
	{
		totalActionsCount++;
		totalLevelCount += monster.Level;
		MonsterActed++;
		bool hasMonsterLeftToAct = false;
		foreach (Monster playerMonster in CombatController.Instance.PlayerMonsters)
		{
			if (!playerMonster.FinishedTurn && !playerMonster.IsDead())
			{
				hasMonsterLeftToAct = true;
			}
		}
		// A full turn is counted only when, at this call, no living player monster still has
		// FinishedTurn false. MonsterActed then restarts at 0, so it holds only the actions of the
		// unfinished turn.
		if (!hasMonsterLeftToAct)
		{
			TurnsPlayed++;
			MonsterActed = 0;
		}
	}

	public void ActionDamageStarted(ActionDamage actionDamage)
	{
		if (actionDamage.Action.TargetType == ETargetType.SingleEnemy)
		{
			Monster monster = (Monster)actionDamage.Action.Target;
			// A multiplier above 1.2 counts as a weakness hit. Single-target actions add 1 while
			// TurnCount is below 2 and 0.5 after that; other actions add 0.66 or 0.33 for each
			// weak opponent.
			if (monster.SkillManager.GetDamageMultiplier(actionDamage.GetElement(actionDamage.Action.Caster), actionDamage.TypeElement, EElement.NoElement) > 1.2f)
			{
				if (CombatController.Instance.TurnCount < 2)
				{
					WeaknessExploitCount += 1f;
				}
				else
				{
					WeaknessExploitCount += 0.5f;
				}
			}
		}
		else
		{
			List<Monster> oppositeMonsters = CombatController.Instance.GetOppositeMonsters(actionDamage.Action.Caster);
			foreach (Monster opponent in oppositeMonsters)
			{
				if (opponent.SkillManager.GetDamageMultiplier(actionDamage.GetElement(actionDamage.Action.Caster), actionDamage.TypeElement, EElement.NoElement) > 1.2f)
				{
					if (CombatController.Instance.TurnCount < 2)
					{
						WeaknessExploitCount += 0.66f;
					}
					else
					{
						WeaknessExploitCount += 0.33f;
					}
				}
			}
		}
	}

	public void OnEndPlayerTurn()
	{
		healthinessTurnCount++;
		// The first end of turn is skipped. After that the mean is (old * (n - 2) + new) / (n -
		// 1): at n = 2 the old value gets weight 0, and at n = 3 the two samples are averaged
		// equally.
		if (healthinessTurnCount == 1)
		{
			return;
		}
		CombatController combat = GameController.Instance.Combat;
		float averageHealth = 0f;
		int count = combat.PlayerMonsters.Count;
		for (int i = 0; i < combat.PlayerMonsters.Count; i++)
		{
			// Adds each player monster's current/max health fraction; the sum is divided by the
			// count below.
			averageHealth += (float)combat.PlayerMonsters[i].CurrentHealth / (float)combat.PlayerMonsters[i].MaxHealth;
		}
		averageHealth /= (float)count;
		MonsterHealthinessPercent = (MonsterHealthinessPercent * (float)(healthinessTurnCount - 2) + averageHealth) / (float)(healthinessTurnCount - 1);
	}

	public void CalculateResult()
	{
		CombatController combat = GameController.Instance.Combat;
		float averageEnemyLevel = 0f;
		float averagePlayerLevel = 0f;
		float difficultyPoints = 0f;
		if (totalActionsCount != 0)
		{
			// Adds 1 to the action-weighted level average. The average stays 0 when no action was
			// recorded.
			averagePlayerLevel = (float)totalLevelCount / (float)totalActionsCount + 1f;
		}
		for (int i = 0; i < combat.Enemies.Count; i++)
		{
			averageEnemyLevel += (float)combat.Enemies[i].Level;
			int difficultyRating = combat.Enemies[i].DifficultyRating;
			if (combat.Enemies[i].Shift != EShift.None)
			{
				difficultyRating++;
			}
			// Each enemy adds rating * 225 + 50 plus its bonus, and a shift raises the rating by
			// 1. Example: rating 2, shifted, no bonus gives 3 * 225 + 50 = 725.
			difficultyPoints += (float)(difficultyRating * 225 + 50 + combat.Enemies[i].CurrentStats.DifficultyRatingBonus);
		}
		// With fewer than 3 enemies, points halve when the player has 3 or more active monsters
		// (except in champion encounters) and grow by half when the player has fewer.
		if (combat.Enemies.Count < 3)
		{
			if (PlayerController.Instance.Monsters.Active.Count >= 3)
			{
				if (!CombatController.Instance.CurrentEncounter.IsChampion)
				{
					difficultyPoints *= 0.5f;
				}
			}
			else
			{
				difficultyPoints *= 1.5f;
			}
		}
		averageEnemyLevel /= (float)combat.Enemies.Count;
		// Mathf.Lerp clamps its factor, so enemy level 0 scales by 1.3, level 20 by 1.05, and
		// level 40 or above by 0.8.
		float enemyDifficulty = difficultyPoints * Mathf.Lerp(1.3f, 0.8f, averageEnemyLevel / 40f);
		// If the player is overleveled, enemy 20 vs player 25 gives (10 - 5) / 10 = 0.5, with a
		// floor of 0.1. Otherwise enemy 25 vs player 20 gives 20 / 15 ≈ 1.33, with a cap of 25 /
		// 15.
		if (averagePlayerLevel > averageEnemyLevel)
		{
			enemyDifficulty *= Mathf.Max(10f + averageEnemyLevel - averagePlayerLevel, 1f) / 10f;
		}
		else
		{
			enemyDifficulty *= Mathf.Min(15f + averageEnemyLevel - averagePlayerLevel, 25f) / 15f;
		}
		EnemyDifficulty = (int)enemyDifficulty;
		TurnPoints = 7500;
		// Each full turn costs 1500 (1000 for champions). An unfinished turn costs a third of that
		// per monster that acted: 1 acted gives 1500 - 2 * 1500 / 3 = 500, so 2 turns plus one
		// action leave 7500 - 3000 - 500 = 4000.
		int turnPenalty = (!CombatController.Instance.CurrentEncounter.IsChampion) ? 1500 : 1000;
		TurnPoints -= TurnsPlayed * turnPenalty;
		if (MonsterActed > 0)
		{
			TurnPoints -= turnPenalty - (3 - MonsterActed) * turnPenalty / 3;
		}
		TurnPoints = Mathf.Max(0, TurnPoints);
		// Squares the stored health average in place, so 0.8 becomes 0.64, worth 2240 points.
		// Calling again squares it again.
		MonsterHealthinessPercent = Mathf.Pow(MonsterHealthinessPercent, 2f);
		MonsterHealthiness = (int)(MonsterHealthinessPercent * 3500f);
		// Each DoT unit is worth 75. Player buffs and enemy debuffs add 50 per strength unit,
		// truncated per monster, and the total is capped at 4000.
		BuffPoints = (int)(DotDamageCount * 75f);
		foreach (Monster playerMonster in CombatController.Instance.PlayerMonsters)
		{
			BuffPoints += (int)(playerMonster.BuffManager.GetTotalBuffStrength() * 50f);
		}
		foreach (Monster enemy in CombatController.Instance.Enemies)
		{
			BuffPoints += (int)(enemy.BuffManager.GetTotalDebuffStrength() * 50f);
		}
		BuffPoints = Mathf.Min(BuffPoints, 4000);
		// Folds PreExecutionDamage into the stored ExecutionDamage, so the value grows with each
		// call until Reset clears it.
		ExecutionDamage += PreExecutionDamage;
		// Each weakness unit gives 3%, and each combo gives 0.3%, 0.25% or 0.2% as the average
		// player level passes 20 and 30. The percent is capped at 3, which is 4500 points.
		ExecutionPercent = WeaknessExploitCount * 3f / 100f;
		if (averagePlayerLevel > 30f)
		{
			ExecutionPercent += ComboCounter * 0.2f / 100f;
		}
		else if (averagePlayerLevel > 20f)
		{
			ExecutionPercent += ComboCounter * 0.25f / 100f;
		}
		else
		{
			ExecutionPercent += ComboCounter * 0.3f / 100f;
		}
		ExecutionPercent += ExecutionDamage / 3f;
		ExecutionPoints = Mathf.RoundToInt(Mathf.Min(ExecutionPercent, 3f) * 1500f);
		TotalPoints = Mathf.Max(0, EnemyDifficulty + TurnPoints + MonsterHealthiness + BuffPoints + ExecutionPoints);
		// Integer division: 9000 points give 4 stars, anything below 4000 still gives 1, and 12000
		// or more gives 6.
		StarsGained = Mathf.Clamp(TotalPoints / 2000, 1, 6);
		// Double-loot defaults; only the 6-star case raises them.
		DoubleRareLootChance = 0.33f;
		DoubleCommonLootChance = 0.5f;
		switch (StarsGained)
		{
		case 1:
			RareLootChance = 0.2f;
			GoldBonus = 1f;
			InfinityLevelIncrease = 2;
			break;
		case 2:
			RareLootChance = 0.3f;
			GoldBonus = 1.1f;
			InfinityLevelIncrease = 3;
			break;
		case 3:
			RareLootChance = 0.4f;
			GoldBonus = 1.2f;
			InfinityLevelIncrease = 4;
			break;
		case 4:
			RareLootChance = 0.6f;
			GoldBonus = 1.3f;
			InfinityLevelIncrease = 5;
			break;
		case 5:
			RareLootChance = 1f;
			GoldBonus = 1.5f;
			InfinityLevelIncrease = 7;
			break;
		case 6:
			RareLootChance = 1f;
			DoubleRareLootChance = 0.5f;
			DoubleCommonLootChance = 1f;
			GoldBonus = 1.75f;
			InfinityLevelIncrease = 10;
			break;
		}
	}
}
