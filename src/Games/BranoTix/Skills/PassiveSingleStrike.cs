/*
 * During combat, raises the owner's damage multiplier when the number of allies that are dead, or
 * that finished their turn without a damage action, matches a required count.
 */
using System.Collections.Generic;

public class PassiveSingleStrike : PassiveSkill
{
	public float DamageIncrease = 0.3f;

	public override void OnCalculateStats(Monster monster)
	{
		// Outside combat there is no bonus.
		if (!GameStateManager.Instance.IsCombat())
		{
			return;
		}
		int nonAttackingAllies = 0;
		using (List<Monster>.Enumerator enumerator = CombatController.Instance.GetAlliedMonsters(monster).GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Monster current = enumerator.Current;
				if (!(current == monster))
				{
					if (current.IsDead())
					{
						nonAttackingAllies++;
					}
					else if (current.FinishedTurn && (current.CurrentActionClass == null || current.CurrentActionClass.GetComponent<ActionDamage>() == null))
					{
						nonAttackingAllies++;
					}
				}
			}
		}
		// Usually two such allies are required; in the first turn of a keeper battle, the side
		// that starts needs only one. The check is equality, so one extra such ally removes the
		// bonus.
		int requiredNonAttackingAllies = (CombatController.Instance.CurrentEncounter.IsKeeperBattle && CombatController.Instance.TurnCount == 0 && CombatController.Instance.IsStartingPlayer() == monster.BelongsToPlayer) ? 1 : 2;
		if (nonAttackingAllies == requiredNonAttackingAllies)
		{
			MonsterStats currentStats = monster.CurrentStats;
			// Example: with the default 0.3 the damage multiplier grows 1.3 times.
			currentStats.damageMultiplicator *= 1f + this.DamageIncrease;
			monster.CurrentStats = currentStats;
		}
	}
}
