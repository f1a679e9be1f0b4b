/*
 * Raises a hit by DamageIncrease, rounded to a whole number, unless the caster has already used an
 * action in the same action line.
 */
using UnityEngine;

public class PassiveVariety : PassiveSkill
{
    public float DamageIncrease = 0.15f;

    public override void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical, EProcType procType)
    {
        Monster currentMonster = action.Action.Caster;
        foreach (BaseAction usedAction in currentMonster.UsedActions)
        {
            // Previews compare against the previewed action, while real hits compare against the
            // caster's current action class. Any match returns with damage unchanged; otherwise 40
            // damage becomes 46.
            if (IsPreview(action.Action))
            {
                if (action.Action.IsSameActionLine(usedAction))
                {
                    return;
                }
            }
            else if (currentMonster.CurrentActionClass.IsSameActionLine(usedAction))
            {
                return;
            }
        }
        damage = Mathf.Round(damage * (1f + DamageIncrease));
    }
}
