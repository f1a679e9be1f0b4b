/*
 * On non-preview damage hits, with probability Chance gives the target one stack of the configured
 * special buff, optionally only for listed elements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PassiveSpecialBuffChance : PassiveSkill
{
	public float Chance = 0.2f;

	public BuffManager.ESpecialBuff Buff;

	public List<EElement> ElementRestriction;

	public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
	{
		return BuffManager.CreateSpecialBuff(this.Buff);
	}

	public override void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical, EProcType procType)
	{
		if (base.IsPreview(action.Action))
		{
			return;
		}
		// A null or empty ElementRestriction allows every element; otherwise the element the
		// action reports for its caster must be in the list.
		if (this.ElementRestriction != null && this.ElementRestriction.Count > 0 && !this.ElementRestriction.Contains(action.GetElement(action.Action.Caster)))
		{
			return;
		}
		if (UnityEngine.Random.Range(0f, 1f) < this.Chance)
		{
			target.BuffManager.AddSpecialBuff(this.Buff, 1, true);
		}
	}
}
