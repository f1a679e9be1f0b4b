/*
 * Passive skill that shields the target of every buff, scaled by the buffer's defense and the buff
 * intensity.
 */
using UnityEngine;
using o = UnityEngine;

public class PassiveBuffingShield : PassiveSkill {

	public float ShieldAmount = 0.1F;

	public override void OnApplyBuff(Monster initiator, Monster target, BuffManager.BuffType buffType, float intensity) {
		// Example: defense 200 × 0.1 × intensity 1 gives a shield of 20.
		int shieldAmount = Mathf.RoundToInt((initiator.CurrentStats.defense * this.ShieldAmount) * intensity);
		target.AddShield(initiator, shieldAmount);
	}

}
