/*
 * When a damaging action applies a debuff, queues a follow-up hit on the debuffed target 0.4 s
 * after the last queued item. The hit is worth Damage × the action's attack stat × intensity.
 * Outside previews, the action is lengthened by 0.4 s, and a timer plays AnimElement on the target
 * when the new hit's time arrives. Actions without ActionDamage are ignored.
 */
using UnityEngine;

/// <summary>
/// 增殖
/// </summary>
public class PassiveProliferate : PassiveSkill
{
	public float Damage = 0.5f;

	public GameObject AnimElement;

	public override void OnApplyDebuffToEnemy(Monster applier, BaseAction action, Monster target, BuffManager.DebuffType debuffType, float intensity)
	{
		if (action != null)
		{
            ActionDamage actionDamage = action.GetComponent<ActionDamage>();
			if (actionDamage != null)
			{
				// Previews queue the hit too, so estimates include it. Example: attack 80 × 0.5 ×
				// intensity 1 queues 40 damage.
				actionDamage.AddDamageToQueue(target, this.Damage * actionDamage.GetAttackStatValue() * intensity, action.ActionQueue[action.ActionQueue.Count - 1].time + 0.4f);
				if (!IsPreview(action))
				{
					action.Duration += 0.4f;
                    // The new item is now last in the queue. Subtracting action.Timer turns its
                    // queue time into a delay counted from now.
                    Timer.StartTimer(target.gameObject, action.ActionQueue[action.ActionQueue.Count - 1].time - action.Timer, this.ProliferateProcEffect, target);
				}
			}
		}
	}

    public void ProliferateProcEffect(Monster target)
    {
		global::AnimElement.PlayAnimElement(this.AnimElement, target.GetCenterPosition(), false, false);
    }
}
