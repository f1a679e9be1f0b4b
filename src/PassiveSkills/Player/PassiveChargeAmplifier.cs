/*
 * Passive skill that adds a flat amount to the Charge multiplier of every team member, and shows
 * Charge as its overlay.
 */
using UnityEngine;
using o = UnityEngine;

public class PassiveChargeAmplifier : PassiveSkill {

	public float DamageIncrease = 0.5F;

	public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager) {
		return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Charge);
	}

	public override void OnCalculateTeamMonsterStats(Monster monster) {
		MonsterStats monsterStats = monster.CurrentStats;
		// Additive, so a ChargeMultiplicator of 1.0 becomes 1.5 with the default.
		monsterStats.ChargeMultiplicator += this.DamageIncrease;
		monster.CurrentStats = monsterStats;
	}

}
