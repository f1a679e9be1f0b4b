/*
 * Passive skill that gives each hit a chance to remove a random buff from the target.
 */
using System;
using UnityEngine;
using o = UnityEngine;

public class PassiveCleanse : PassiveSkill {

	public float Chance = 0.2F;

	public override void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical, EProcType procType) {
		// Previews return before the roll, so no buff is removed and no random number is drawn.
		if (this.IsPreview(action.Action)) return;

		if (UnityEngine.Random.Range(0F, 1F) < this.Chance) {
			target.BuffManager.RemoveRandomBuff(action);
		}
	}

}
