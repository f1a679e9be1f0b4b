/*
 * Passive skill that turns each critical hit into one Bleed stack, carrying a share of the hit's
 * damage.
 */
using UnityEngine;
using o = UnityEngine;

public class PassiveBleed : PassiveSkill {

	public float BleedDamage = 0.1F;

	public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager) {
		return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Bleed);
	}

	public override void OnActionDamagePostHit(ActionDamage action, Monster target, float damage, bool isCritical) {
		if (isCritical) {
			((BleedBuff)target.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Bleed, 1)).AddDamage(Mathf.RoundToInt(this.BleedDamage * damage));
		}
	}

}
