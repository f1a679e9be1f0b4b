/*
 * When a caster with a shield starts a damage action, part of the shield becomes an extra hit on
 * one target, queued 0.75 seconds after that target's last hit. The queued damage also counts in
 * previews. Lengthening the action, the timed projectile and impact animations, and the shield
 * loss happen only for real actions.
 */
using System.Collections.Generic;
using UnityEngine;

public class PassiveVolatileShield : PassiveSkill
{
    public List<GameObject> AnimElementProjectile;

    public GameObject AnimElementImpact;

    public float ShieldConsume = 0.5f;

    public float Multiplier = 2f;

    public override void OnActionDamageStarted(ActionDamage action)
    {
        if (action.Action.Caster.Shield <= 0)
        {
            return;
        }
        Monster monster = null;
        if (action.Action.Target is Monster)
        {
            monster = (Monster)action.Action.Target;
        }
        else
        {
            foreach (Monster candidate in ((MonsterList)action.Action.Target).Monsters)
            {
                // For a group target, the member with the highest current health is chosen; on a
                // tie, the earlier member is kept.
                if (monster == null || candidate.CurrentHealth > monster.CurrentHealth)
                {
                    monster = candidate;
                }
            }
        }
        // Shield 40 with ShieldConsume 0.5 and Multiplier 2 gives 40 damage.
        float damage = (float)action.Action.Caster.Shield * ShieldConsume * Multiplier;
        action.AddDamageToQueue(monster, damage, action.GetLastDamageQueueItemForMonster(monster).time + 0.75f, null, EProcType.None);
        if (!IsPreview(action.Action))
        {
            // The action is lengthened by the same 0.75 seconds added to the new hit's time.
            action.Action.Duration += 0.75f;
            // The extra hit was queued later than the target's previous last hit, so these reads
            // refer to it. The impact plays on that hit, and the projectile starts 0.75 seconds
            // earlier, clamped at zero.
            Timer.StartTimer(action.gameObject, action.GetLastDamageQueueItemForMonster(monster).time, PlayImpactAnim, monster);
            Timer.StartTimer(action.gameObject, Mathf.Max(0f, action.GetLastDamageQueueItemForMonster(monster).time - 0.75f), PlayProjectAnim, action.Action.Caster, monster);
            // Shield loss rounds up. Shield 5 at 0.5 loses 3, while the damage used the unrounded
            // 2.5.
            action.Action.Caster.Shield -= Mathf.CeilToInt((float)action.Action.Caster.Shield * ShieldConsume);
        }
    }

    public void PlayProjectAnim(Monster caster, Monster target)
    {
        foreach (GameObject item in AnimElementProjectile)
        {
            AnimElement animElement = AnimElement.PlayAnimElement(item, target.GetCenterPosition(), target.Direction == 1, false);
            animElement.Caster = caster;
        }
    }

    public void PlayImpactAnim(Monster target)
    {
        AnimElement.PlayAnimElement(AnimElementImpact, target.GetCenterPosition(), target.Direction == -1, false);
    }
}
