/*
 * On each non-preview damage hit, shields the caster for a share of its own max mana.
 */
using System;
using UnityEngine;

public class PassiveShieldProcs : PassiveSkill
{
	public enum ShieldProcType
	{
		Mana
	}

	public float Shield = 0.5f;

	public PassiveShieldProcs.ShieldProcType ProcType;

	public override void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical, EProcType procType)
	{
		if (!base.IsPreview(action.Action))
		{
			float shieldAmount = 0f;
			if (this.ProcType == PassiveShieldProcs.ShieldProcType.Mana)
			{
				// Example: MaxMana 60 with Shield 0.5 gives 30, rounded to the nearest int before
				// AddShield.
				shieldAmount = (float)action.Action.Caster.MaxMana * this.Shield;
			}
			action.Action.Caster.AddShield(action.Action.Caster, Mathf.RoundToInt(shieldAmount), true);
		}
	}
}
