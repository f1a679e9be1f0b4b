/*
 * Trades mana for power. Damage, heal and shield actions cost ManaIncrease more, the damage
 * multiplier rises by DamageIncrease, and every queued heal or shield amount is raised by the same
 * DamageIncrease.
 */
using UnityEngine;

public class PassiveOvercast : PassiveSkill
{
	public float DamageIncrease = 0.15f;
	public float ManaIncrease = 0.1f;

    public override float GetManaModifier(BaseAction action, Monster monster)
	{
		// An action with any one of these components pays the extra cost; other actions keep their
		// cost.
		if (action.gameObject.GetComponent<ActionDamage>() || action.gameObject.GetComponent<ActionHeal>() || action.gameObject.GetComponent<ActionShield>())
			return this.ManaIncrease;
		return 0.0f;
	}

	public override void OnCalculateStats(Monster monster)
	{
		MonsterStats stats = monster.CurrentStats;
		stats.damageMultiplicator *= 1f + this.DamageIncrease;
		monster.CurrentStats = stats;
	}

	public override void PostActionHealStarted(ActionHeal action)
	{
		// Queue items of other kinds fail the "as" cast and are skipped. Example: a 100-point heal
		// item becomes 115.
		for (int index = 0; index < action.Action.ActionQueue.Count; ++index)
		{
			ActionHeal.HealQueueItem actionQueueItem = action.Action.ActionQueue[index] as ActionHeal.HealQueueItem;
			if (actionQueueItem != null)
				actionQueueItem.healAmount *= 1f + this.DamageIncrease;
		}
	}

	public override void PostActionShieldStarted(ActionShield action)
	{
		// Same scaling for shield items. Example: a 40-point shield becomes 46.
		for (int index = 0; index < action.Action.ActionQueue.Count; ++index)
		{
			ActionShield.ShieldQueueItem actionQueueItem = action.Action.ActionQueue[index] as ActionShield.ShieldQueueItem;
			if (actionQueueItem != null)
				actionQueueItem.shieldAmount *= 1f + this.DamageIncrease;
		}
	}
}
