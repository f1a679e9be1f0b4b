/*
 * Follows single-ally support actions with a random buff on the target. Buff actions get an extra
 * buff queued 0.4 s after their last queued buff. Heal and shield actions instead start a timer
 * that calls TriggerApplyBuff 0.3 s after their last heal or shield timing. Each case lengthens
 * the action's Duration by the same delay. The component checks let only one of these handlers add
 * a buff to an action that carries several of these components.
 */
using UnityEngine;

/// <summary>
/// 引路人
/// </summary>
public class PassiveMentor : PassiveSkill
{
	public override void OnActionBuffStarted(ActionBuff action)
	{
		if (action.Action.TargetType == ETargetType.SingleAlly)
		{
			// Example: if the last buff item sits at 1.2 s, the extra buff lands at 1.6 s and
			// Duration grows by 0.4.
			action.AddToQueue(new BuffSourceChain(action.Action, action.Action.Caster), (Monster)action.Action.Target, action.GetLastBuffQueueItem().time + 0.4f);
			action.Action.Duration += 0.4f;
		}
	}

	public override void OnActionHealStarted(ActionHeal action)
    {
		if (IsPreview(action.Action))
			return;
		if (action.GetComponent<ActionBuff>() != null)
			return;
		if (action.Action.TargetType == ETargetType.SingleAlly)
		{
			// Indexing the last HealTimings entry requires at least one timing. Previews and
			// actions that also carry ActionBuff were filtered out above.
			Timer.StartTimer(action.gameObject, action.HealTimings[action.HealTimings.Count - 1] + 0.3f, TriggerApplyBuff, action.Action.Caster, (Monster)action.Action.Target);
			action.Action.Duration += 0.3f;
		}
    }

	public override void OnActionShieldStarted(ActionShield action)
    {
		if (IsPreview(action.Action))
			return;
		if (action.GetComponent<ActionBuff>() != null || action.GetComponent<ActionHeal>() != null)
			return;
		if (action.Action.TargetType == ETargetType.SingleAlly)
		{
			// Shield actions that also heal are left to the heal handler, so the target gets one
			// extra buff, not two.
			Timer.StartTimer(action.gameObject, action.ShieldTimings[action.ShieldTimings.Count - 1] + 0.3f, TriggerApplyBuff, action.Action.Caster, (Monster)action.Action.Target);
			action.Action.Duration += 0.3f;
		}
    }

	protected void TriggerApplyBuff(Monster source, Monster target)
	{
		target.BuffManager.AddRandomBuff(new BuffSourceChain((BaseSkill)this, source));
	}

    /// <summary>
    /// Counts the monster's current stacks of buffType plus the queued buff items aimed at that
    /// monster with that type. Returns true when the total is still below the caster-specific
    /// maximum. Example: 2 stacks plus 1 queued against a maximum of 3 gives false. Each queue item
    /// is read as a BuffQueueItem, so the queue must hold only buff items.
    /// </summary>
    protected bool CanApplyBuff(BuffManager.BuffType buffType, Monster monster, ActionBuff actionBuff)
    {
        int stackCount = monster.BuffManager.GetBuffStacks(buffType);
        for (int index = 0; index < actionBuff.Action.ActionQueue.Count; ++index)
        {
            ActionBuff.BuffQueueItem buffQueueItem = actionBuff.Action.ActionQueue[index] as ActionBuff.BuffQueueItem;
            if (buffQueueItem.target == monster && buffQueueItem.buffType == buffType)
                ++stackCount;
        }
        return stackCount < monster.BuffManager.GetBuffMaxStackCount(buffType, actionBuff.Action.Caster);
    }
}
