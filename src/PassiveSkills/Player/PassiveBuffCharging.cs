/*
 * Passive skill that gives the monster applying a buff one Charge stack for each buff it applies.
 */
using UnityEngine;
using o = UnityEngine;

public class PassiveBuffCharging : PassiveSkill {

	public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager) {
		return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Charge);
	}

	public override void OnApplyBuff(Monster initiator, Monster target, BuffManager.BuffType buffType, float intensity) {
		initiator.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Charge, 1);
	}

}
