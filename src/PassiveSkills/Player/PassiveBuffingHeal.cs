/*
 * Passive skill that heals the target of every buff, scaled by the buffer's magic and the buff
 * intensity.
 */
using UnityEngine;
using o = UnityEngine;

public class PassiveBuffingHeal : PassiveSkill {

	public float ScaleMagic = 0.75F;

	public override void OnApplyBuff(Monster initiator, Monster target, BuffManager.BuffType buffType, float intensity) {
		// Example: magic 100 × 0.75 × intensity 1 × heal multiplier 1.2 gives a heal of 90.
		int healAmount = Mathf.RoundToInt(initiator.CurrentStats.magic * this.ScaleMagic * intensity * initiator.CurrentStats.GetHealMultiplicator(initiator));
		target.Heal(initiator, healAmount);
	}

}
