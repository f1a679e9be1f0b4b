/*
 * Passive skill that adds a flat amount to the buff multiplier of monsters of one type. IsAura
 * decides whether it applies through the owner's own stat calculation or through the team stat
 * calculation.
 */
using UnityEngine;

public class PassiveBuffMultiplier : PassiveSkill {

	public EMonsterType TypeRestriction;
	public float Improve = 0.2F;

    public override void OnCalculateStats(Monster monster) {
        // As an aura the team hook below applies the bonus instead, so the owner is not counted
        // twice.
        if (!IsAura) this.UpdateMonsterStats(monster);
    }

    public override void OnCalculateTeamMonsterStats(Monster monster) {
        if (IsAura) this.UpdateMonsterStats(monster);
    }

    private void UpdateMonsterStats(Monster monster) {
        if (monster.IsType(this.TypeRestriction)) {
            MonsterStats monsterStats = monster.CurrentStats;
            // The bonus is additive: a multiplier of 1.0 becomes 1.2 with the default Improve.
            monsterStats.BuffMultiplier += this.Improve;
            monster.CurrentStats = monsterStats;
        }
	}

}
