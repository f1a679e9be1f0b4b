/*
 * When poison damage ticks on an enemy, may spread Poison to one other living ally of that enemy
 * that can receive it from the owner.
 */
using UnityEngine;

/// <summary>
/// 瘟疫
/// </summary>
public class PassivePlague : PassiveSkill
{
	public float Chance = 0.5f;

	public override void OnTriggerPoisonDamage(Monster monster, Monster enemy, int damage, float intensity)
	{
        Monster target = null;
	    foreach (Monster alliedMonster in CombatController.Instance.GetAlliedMonsters(enemy))
	    {
		    // The first eligible monster is taken, and each later one replaces it on a 50% roll.
		    // Example: with three candidates, their chances are 0.25, 0.25 and 0.5.
		    if (alliedMonster != enemy && !alliedMonster.IsDead() &&
		        alliedMonster.BuffManager.CanApplyDebuff(BuffManager.DebuffType.Poison, monster) &&
		        (target == null || Random.Range(0.0f, 1f) < 0.5f))
		    {
				target = alliedMonster;
		    }
        }

		// The spread chance is Chance × the target's DebuffProbability ÷ intensity. Example: 0.5 ×
		// 1 ÷ 2 = 0.25.
		if (target != null && Random.Range(0.0f, 1f) < this.Chance * target.CurrentStats.DebuffProbability / intensity)
			target.BuffManager.AddDebuff(monster, BuffManager.DebuffType.Poison);
	}
}
