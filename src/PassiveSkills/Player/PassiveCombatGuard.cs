/*
 * Passive skill that lowers each team member's damage reduction factor for every point of its
 * Sidekick and Glory buff strength.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class PassiveCombatGuard : PassiveSkill
{
    public float DamageReduction = 0.05f;

    public override void OnCalculateTeamMonsterStats(Monster monster)
    {
        var stats = monster.CurrentStats;
        var sidekickBuffStrength = monster.BuffManager.GetBuffStrength(BuffManager.BuffType.Sidekick);
        var gloryBuffStrength = monster.BuffManager.GetBuffStrength(BuffManager.BuffType.Glory);

        // Compounding per point: a combined strength of 3 gives 0.95^3 ≈ 0.857, and 0 leaves the
        // value unchanged.
        stats.damageReduction *= Mathf.Pow(1 - DamageReduction, sidekickBuffStrength + gloryBuffStrength);
        monster.CurrentStats = stats;
    }
}
