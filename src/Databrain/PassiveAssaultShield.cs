/*
 * After a critical hit outside previews, shields the caster for ShieldPercent of the damage, so
 * 10% of 155 rounds to 16.
 */
using UnityEngine;

public class PassiveAssaultShield : PassiveSkill
{
	public float ShieldPercent = 0.1f;

	public override void OnActionDamagePostHit(ActionDamage action, Monster target, float damage, bool isCritical)
	{
		if (!IsPreview(action.Action) & isCritical)
		{
			int shield = Mathf.RoundToInt(damage * ShieldPercent);
			action.Action.Caster.AddShield(action.Action.Caster, shield, true);
		}
	}
}
