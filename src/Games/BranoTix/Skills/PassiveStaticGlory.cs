/*
 * Boosts allies' non-critical damage hits by DamageBonus for each point of the caster's Glory
 * strength.
 */
using System;

public class PassiveStaticGlory : PassiveSkill
{
	public float DamageBonus = 0.15f;

	public override void OnAllyActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical, EProcType procType)
	{
		if (!isCritical)
		{
			// Example: Glory strength 2 gives 1 + 0.15 * 2, i.e. 1.3 times the damage.
			damage *= 1f + this.DamageBonus * (float)action.Action.Caster.BuffManager.GetBuffStrength(BuffManager.BuffType.Glory);
		}
	}
}
