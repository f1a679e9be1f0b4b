/*
 * Each critical hit from a real (non-preview) damage action restores ManaAmount mana to that
 * action's caster.
 */
using UnityEngine;

public class PassiveRecuperate : PassiveSkill
{
	public int ManaAmount = 7;

    public override void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical,
		EProcType procType)
    {
        if (this.IsPreview(action.Action))
			return;
        if (isCritical)
			action.Action.Caster.ModifyMana(ManaAmount, true);
	}
}
