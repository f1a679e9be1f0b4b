/*
 * Passive skill that turns each team member's Channel buff strength into more damage dealt and
 * lower damage reduction.
 */
using UnityEngine;
using o = UnityEngine;

public class PassiveChannelingBalance : PassiveSkill {

	public float DamageBonus = 0.04F;
	public float ReductionBonus = 0.04F;

	public override void OnCalculateTeamMonsterStats(Monster monster) {
		MonsterStats monsterStats = monster.CurrentStats;
		// Example: a Channel strength of 5 multiplies damage by 1.2 and damage reduction by 0.8;
		// with no Channel both factors are 1.
		monsterStats.damageMultiplicator *= 1F + (monster.BuffManager.GetBuffStrength(BuffManager.BuffType.Channel) * this.DamageBonus);
		monsterStats.damageReduction *= 1F - (monster.BuffManager.GetBuffStrength(BuffManager.BuffType.Channel) * this.ReductionBonus);
		monster.CurrentStats = monsterStats;
	}

}
