/*
 * Multiplies an enemy's mana regeneration by (1 − ManaRegenReduction × debuff multiplier) once per
 * point of Poison strength, so reductions compound. For example, strength 3 at 0.1 leaves 0.9³ =
 * 0.729.
 */
using UnityEngine;

public class PoisonedNerves : PassiveSkill
{
    public float ManaRegenReduction = 0.1f;

    public override void OnCalculateEnemyStats(Monster enemy)
    {
        MonsterStats currentStats = enemy.CurrentStats;
        currentStats.manaRegenerationMulti *= Mathf.Pow(1f - ManaRegenReduction * enemy.SkillManager.GetDamageMultiplier(EElement.Debuff, EElement.Debuff, EElement.NoElement), (float)enemy.BuffManager.GetDebuffStrength(BuffManager.DebuffType.Poison));
        enemy.CurrentStats = currentStats;
    }
}
