/*
 * When an ally's damage action removes a buff from a target, a TriggerChance roll queues an extra
 * hit worth Damage × attack stat. The hit lands 0.4 s after that target's last queued hit, and the
 * action is extended by 0.4 s.
 */
using UnityEngine;

/// <summary>
/// 惩戒
/// </summary>
public class PassivePunishment : PassiveSkill
{
	public float TriggerChance = 0.75f;
	public float Damage = 0.25f;
	public GameObject AnimElement;

    public override void OnAllyRemoveBuff(ActionDamage action, Monster target, BuffManager.BuffType buff)
    {
		if (Random.Range(0.0f, 1f) < TriggerChance)
		{
			float damage = Damage * action.GetAttackStatValue();
			// Example: attack 100 × 0.25 queues 25 damage. If the target's last hit sits at 1.0 s,
			// the new one lands at 1.4 s.
			action.AddDamageToQueue(target, damage, action.GetLastDamageQueueItemForMonster(target).time + 0.4f);
            action.Action.Duration += 0.4f;
            
            if (this.AnimElement != null)	
                Timer.StartTimer(action.gameObject, action.GetLastDamageQueueItemForMonster(target).time - 0.2f, ProcAnimElement, target);
        }
    }


    public void ProcAnimElement(Monster target)
    {
        global::AnimElement.PlayAnimElement(this.AnimElement, target.GetCenterPosition(), target.Direction == -1, false);
    }
}
