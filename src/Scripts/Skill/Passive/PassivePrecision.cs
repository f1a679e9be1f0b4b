using UnityEngine;

public class PassivePrecision : PassiveSkill
{
	public float critChance = 0.25f;
    public bool cannotMiss = false;

    public override float GetCritChanceBonus(Monster target, ActionDamage action)
	{
		ActionDamage.DamageQueueItem actionQueueItem1 = action.Action.ActionQueue[action.Action.ActionQueueCounter] as ActionDamage.DamageQueueItem;
		for (int index = 0; index < action.Action.ActionQueueCounter; ++index)
		{
			ActionDamage.DamageQueueItem actionQueueItem2 = action.Action.ActionQueue[index] as ActionDamage.DamageQueueItem;
			if (actionQueueItem1 != null && actionQueueItem2 != null && (Object)actionQueueItem2.target == (Object)actionQueueItem1.target)
				return 0.0f;
		}
		return this.critChance;
	}

	public override float GetCritChanceBonus(ActionHeal action)
	{
		ActionHeal.HealQueueItem actionQueueItem1 = action.Action.ActionQueue[action.Action.ActionQueueCounter] as ActionHeal.HealQueueItem;
		for (int index = 0; index < action.Action.ActionQueueCounter; ++index)
		{
			ActionHeal.HealQueueItem actionQueueItem2 = action.Action.ActionQueue[index] as ActionHeal.HealQueueItem;
			if (actionQueueItem2 != null && actionQueueItem1 != null && (Object)actionQueueItem2.target == (Object)actionQueueItem1.target)
				return 0.0f;
		}
		return this.critChance;
	}

	public override bool IsActionHitUndodgeable(ActionDamage action)
	{
		if (this.cannotMiss)
		{
			ActionDamage.DamageQueueItem actionQueueItem1 = action.Action.ActionQueue[action.Action.ActionQueueCounter] as ActionDamage.DamageQueueItem;
			for (int index = 0; index < action.Action.ActionQueueCounter; ++index)
			{
				ActionDamage.DamageQueueItem actionQueueItem2 = action.Action.ActionQueue[index] as ActionDamage.DamageQueueItem;
				if (actionQueueItem1 != null && actionQueueItem2 != null && (Object)actionQueueItem2.target == (Object)actionQueueItem1.target)
					return false;
			}
			return true;
		}
		return false;
	}
}
