/*
 * Passive skill that removes a random buff from the target when an ally's hit comes from a
 * Sidekick proc, except in previews.
 */
using System;
using UnityEngine;
using o = UnityEngine;

public class PassiveCleansingSidekick : PassiveSkill {

	public override void OnAllyActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical, EProcType procType) {
		if (!this.IsPreview(action.Action) && procType == EProcType.Sidekick) {
			target.BuffManager.RemoveRandomBuff(action);
		}
	}

}
