/*
 * Passive skill that scales the heals of an action by the caster's Charge stacks, at 3 percent per
 * stack times the Charge multiplier.
 */
using System;
using UnityEngine;
using o = UnityEngine;

public class PassiveChargedHealing : PassiveSkill {

	public override void OnActionHealTarget(ActionHeal action, Monster target, ref float healAmount) {
		// A preview reads the current stacks, while a real heal uses the snapshot from the start
		// of the action, so stacks spent during the action still count. Example: 10 stacks with
		// multiplier 1 heal 1.3 times.
		if (action.IsPreview()) {
			healAmount = (healAmount * (1F + ((0.03F * action.Action.Caster.BuffManager.GetSpecialBuffStacks(BuffManager.ESpecialBuff.Charge)) * action.Action.Caster.CurrentStats.ChargeMultiplicator)));
		} else {
			healAmount = (healAmount * (1F + ((0.03F * action.Action.Caster.BuffManager.ChargeStackAtStartOfAction) * action.Action.Caster.CurrentStats.ChargeMultiplicator)));
		}
	}

}
