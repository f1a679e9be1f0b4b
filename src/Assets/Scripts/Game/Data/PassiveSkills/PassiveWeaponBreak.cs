/*
 * Lowers an enemy's crit chance by ReduceCritValue per point of ArmorBreak strength, scaled by its
 * debuff multiplier. For example, strength 2 at multiplier 1 removes 0.16.
 */
using UnityEngine;

public class PassiveWeaponBreak : PassiveSkill
{
    public float ReduceCritValue = 0.08f;

    public override void OnCalculateEnemyStats(Monster enemy)
    {
        MonsterStats currentStats = enemy.CurrentStats;
        currentStats.critChance -= (float)enemy.BuffManager.GetDebuffStrength(BuffManager.DebuffType.ArmorBreak) * ReduceCritValue * enemy.SkillManager.GetDamageMultiplier(EElement.Debuff, EElement.Debuff, EElement.NoElement);
        enemy.CurrentStats = currentStats;
    }
}
