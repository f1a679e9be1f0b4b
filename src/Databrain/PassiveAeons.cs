/*
 * During upkeep, a monster with the Age special buff queues a heal that scales with its max health
 * and Age stacks.
 */
using UnityEngine;

public class AeonsUpkeepTrigger : AbstractUpkeepTrigger
{
	private int amount;
	private Monster caster;

	public AeonsUpkeepTrigger(Monster caster, int amount)
	{
		this.amount = amount;
		this.caster = caster;
	}

	public override void Execute()
	{
		// The stored amount is scaled by the regen multiplier only when the trigger runs.
		Monster.Heal(caster, Mathf.RoundToInt(amount * Monster.CurrentStats.regenMultiplicator), true, false);
	}
}

public class PassiveAeons : PassiveSkill
{
	public float HealValue = 0.05f;
	public int Cap = 7;

	public override void OnMonsterUpkeep(Monster monster)
	{
		if (monster.BuffManager.GetSpecialBuff(BuffManager.ESpecialBuff.Age) != null)
		{
			// Heal is max health times HealValue times the heal multiplier times min(Cap, stacks),
			// rounded. For 200 HP, 0.05, a multiplier of 1 and 10 stacks capped to 7, that gives
			// 70.
			monster.AddUpkeepTrigger(new AeonsUpkeepTrigger(monster, Mathf.RoundToInt(monster.MaxHealth * HealValue * monster.CurrentStats.GetHealMultiplicator(monster) * Mathf.Min(Cap, monster.BuffManager.GetSpecialBuff(BuffManager.ESpecialBuff.Age).Stacks))), 0.5f);
		}
	}
}
