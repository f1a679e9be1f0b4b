/*
 * Passive skill that raises an enemy's debuff probability in proportion to how strongly one
 * debuff, ArmorBreak by default, is applied to it.
 */
using UnityEngine;
using o = UnityEngine;

public class PassiveBrokenImmunity : PassiveSkill {

	public float IncreaseAmount = 0.15F;
	public BuffManager.DebuffType DebuffType = BuffManager.DebuffType.ArmorBreak;

	public override void OnCalculateEnemyStats(Monster enemy) {
		// The stats are read, changed and written back, so the change only takes effect through
		// the CurrentStats setter.
		MonsterStats monsterStats = enemy.CurrentStats;
		// Example: a debuff strength of 2 with IncreaseAmount 0.15 adds 0.3.
		monsterStats.DebuffProbability += enemy.BuffManager.GetDebuffStrength(this.DebuffType) * this.IncreaseAmount;
		enemy.CurrentStats = monsterStats;
	}

}
