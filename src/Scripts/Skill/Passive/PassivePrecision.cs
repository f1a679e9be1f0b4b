/*
 * Rewards only the first hit on each target within an action. Damage and heal items get critChance
 * extra crit chance, and with cannotMiss a damage hit becomes undodgeable. Each method takes the
 * item at ActionQueueCounter and scans the items before it for an earlier one of the same kind
 * aimed at the same target.
 */
using UnityEngine;

public class PassivePrecision : PassiveSkill
{
	public float critChance = 0.25f;
    public bool cannotMiss = false;

    public override float GetCritChanceBonus(Monster target, ActionDamage action)
	{
		// Example: queue hits A, B, A. At counter 2 the scan finds A at index 0, so the third hit
		// gets 0, while the first two each get 0.25.
		ActionDamage.DamageQueueItem currentQueueItem = action.Action.ActionQueue[action.Action.ActionQueueCounter] as ActionDamage.DamageQueueItem;
		for (int index = 0; index < action.Action.ActionQueueCounter; ++index)
		{
			ActionDamage.DamageQueueItem earlierQueueItem = action.Action.ActionQueue[index] as ActionDamage.DamageQueueItem;
			// Items of another kind become null and never match, so a current item that isn't a
			// damage item still gets the bonus.
			if (currentQueueItem != null && earlierQueueItem != null && earlierQueueItem.target == currentQueueItem.target)
				return 0.0f;
		}
		return this.critChance;
	}

	public override float GetCritChanceBonus(ActionHeal action)
	{
		ActionHeal.HealQueueItem currentQueueItem = action.Action.ActionQueue[action.Action.ActionQueueCounter] as ActionHeal.HealQueueItem;
		for (int index = 0; index < action.Action.ActionQueueCounter; ++index)
		{
			ActionHeal.HealQueueItem earlierQueueItem = action.Action.ActionQueue[index] as ActionHeal.HealQueueItem;
			if (earlierQueueItem != null && currentQueueItem != null && earlierQueueItem.target == currentQueueItem.target)
				return 0.0f;
		}
		return this.critChance;
	}

	public override bool IsActionHitUndodgeable(ActionDamage action)
	{
		if (this.cannotMiss)
		{
			ActionDamage.DamageQueueItem currentQueueItem = action.Action.ActionQueue[action.Action.ActionQueueCounter] as ActionDamage.DamageQueueItem;
			for (int index = 0; index < action.Action.ActionQueueCounter; ++index)
			{
				ActionDamage.DamageQueueItem earlierQueueItem = action.Action.ActionQueue[index] as ActionDamage.DamageQueueItem;
				if (currentQueueItem != null && earlierQueueItem != null && earlierQueueItem.target == currentQueueItem.target)
					return false;
			}
			// No earlier damage item aimed at this target, so this hit ignores dodging.
			return true;
		}
		return false;
	}
}
