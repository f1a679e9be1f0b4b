/// <summary>
/// Heal actions also strip negative special buffs. Outside previews, a trigger item is queued 0.1 s
/// before the first queued item for each affected monster. All-ally heals affect every living ally;
/// other heals affect the caster when HealCaster is set, otherwise the target.
/// </summary>
public class PassivePurify : PassiveSkill
{
	public int StacksRemove = 2;
	public int MassStacksRemove = 1;

   public override void OnActionHealStarted(ActionHeal action)
	{
		if (IsPreview(action.Action))
            return;
        if (action.Action.TargetType == ETargetType.AllAllies)
		{

			foreach (Monster monster in CombatController.Instance.GetAlliedMonsters(action.Action.Caster))
			{
				if (!monster.IsDead())
                    action.Action.AddToActionQueue(new DelegateQueueItem.TriggerQueueItem(this.RemoveStack), monster, action.Action.ActionQueue[0].time - 0.1f);
			}
		}
		else
		{
			if (action.HealCaster)
			{
                // Reading ActionQueue[0] needs a non-empty queue. Example: a first item at 0.5 s
                // puts the removal at 0.4 s.
                action.Action.AddToActionQueue(new DelegateQueueItem.TriggerQueueItem(this.RemoveStack), action.Action.Caster, action.Action.ActionQueue[0].time - 0.1f);
				return;
			}
            action.Action.AddToActionQueue(new DelegateQueueItem.TriggerQueueItem(this.RemoveStack), (Monster)action.Action.Target, action.Action.ActionQueue[0].time - 0.1f);
		}
	}

	protected void RemoveStack(BaseAction action, Monster target)
	{
		// The count depends on the action's target type: by default one stack per ally for
		// all-ally heals, two otherwise.
		int stacksToRemove = action.TargetType == ETargetType.AllAllies ? this.MassStacksRemove : StacksRemove;
		// Each call removes one negative special buff; BuffManager decides which one.
		for (int index = 0; index < stacksToRemove; ++index)
			target.BuffManager.RemoveNegativeSpecialBuff();
	}
}
