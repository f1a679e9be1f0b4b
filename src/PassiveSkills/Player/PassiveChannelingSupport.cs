/*
 * Passive skill that raises each team member's heal and shield multipliers by its Channel buff
 * strength; a strength of 2 gives a factor of 1.3.
 */
using UnityEngine;
using o = UnityEngine;

public class PassiveChannelingSupport : PassiveSkill {

	public float Bonus = 0.15F;

	public override void OnCalculateTeamMonsterStats(Monster monster) {
		MonsterStats monsterStats = monster.CurrentStats;
		monsterStats.healMultiplicator *= 1F + (monster.BuffManager.GetBuffStrength(BuffManager.BuffType.Channel) * this.Bonus);
		monsterStats.shieldMultiplicator *= 1F + (monster.BuffManager.GetBuffStrength(BuffManager.BuffType.Channel) * this.Bonus);
		monster.CurrentStats = monsterStats;
	}

}
