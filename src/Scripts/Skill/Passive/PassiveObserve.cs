/*
 * After any action without ActionDamage, shields every living monster returned by
 * GetAlliedMonsters for DefenseScaling of the owner's defense.
 */
using UnityEngine;

public class PassiveObserve : PassiveSkill
{
	public float DefenseScaling = 0.5f;

    public override void OnActionFinished(Monster monster, BaseAction action)
    {
        if (action.gameObject.GetComponent<ActionDamage>())
			return;
		// The amount is computed once from the owner's stats, so every ally gets the same shield.
		// Example: defense 40 × 0.5 × shield multiplier 1.2 gives 24.
		int shieldAmount = Mathf.RoundToInt((float)monster.CurrentStats.defense * this.DefenseScaling * monster.CurrentStats.GetShieldMultiplicator(monster, true));
		foreach (Monster ally in CombatController.Instance.GetAlliedMonsters(monster))
		{
			if (!ally.IsDead())
				ally.AddShield(monster, shieldAmount);
		}
    }
}
