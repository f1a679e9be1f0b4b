/*
 * Lowers an enemy's crit and dodge chances in proportion to its Shock strength, scaled by that
 * enemy's debuff multiplier.
 */
using UnityEngine;

public class PassiveStunned : PassiveSkill
{
    public float ReduceDodgeValue = 0.1f;

    public float ReduceCritValue = 0.03f;

    public override void OnCalculateEnemyStats(Monster enemy)
    {
        MonsterStats currentStats = enemy.CurrentStats;
        // Crit drops linearly. Strength 3 at multiplier 1 removes 3 × 0.03 = 0.09.
        currentStats.critChance -= (float)enemy.BuffManager.GetDebuffStrength(BuffManager.DebuffType.Shock) * ReduceCritValue * enemy.SkillManager.GetDamageMultiplier(EElement.Debuff, EElement.Debuff, EElement.NoElement);
        // Dodge drops multiplicatively. Strength 3 removes 1 − 0.9³ = 0.271, so each extra point
        // adds less than the one before.
        currentStats.dodgeChance -= 1f - Mathf.Pow(1f - ReduceDodgeValue * enemy.SkillManager.GetDamageMultiplier(EElement.Debuff, EElement.Debuff, EElement.NoElement), enemy.BuffManager.GetDebuffStrength(BuffManager.DebuffType.Shock));
        enemy.CurrentStats = currentStats;
    }
}
