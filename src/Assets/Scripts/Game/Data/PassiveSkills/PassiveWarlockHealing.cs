/*
 * Whenever the owner heals, it may afflict one enemy with ArmorBreak, Weakness or Poison. The
 * target is chosen by highest uniform roll among living enemies that can take at least one of the
 * three. A second roll gates the effect, and a last set of rolls picks the debuff.
 */
using UnityEngine;

public class PassiveWarlockHealing : PassiveSkill
{
    public float Chance = 0.1f;

    public override void OnHealTarget(Monster caster, Monster target, float healAmount, bool isCritical)
    {
        Monster monster = null;
        // Starting at -1 lets the first eligible enemy always win its comparison, so each eligible
        // enemy has an equal chance of being chosen.
        float highestRoll = -1f;
        foreach (Monster oppositeMonster in CombatController.Instance.GetOppositeMonsters(caster))
        {
            if (!oppositeMonster.IsDead() && (oppositeMonster.BuffManager.CanApplyDebuff(BuffManager.DebuffType.ArmorBreak, caster) || oppositeMonster.BuffManager.CanApplyDebuff(BuffManager.DebuffType.Weakness, caster) || oppositeMonster.BuffManager.CanApplyDebuff(BuffManager.DebuffType.Poison, caster)))
            {
                float roll = Random.Range(0f, 1f);
                if (roll > highestRoll)
                {
                    monster = oppositeMonster;
                    highestRoll = roll;
                }
            }
        }
        // The code exits when no enemy is eligible. Otherwise, Chance 0.1 with DebuffProbability
        // 1.5 gives a 15% trigger.
        if (!(monster != null) || !(Random.Range(0f, 1f) < Chance * monster.CurrentStats.DebuffProbability))
        {
            return;
        }
        BuffManager.DebuffType debuffType = BuffManager.DebuffType.ArmorBreak;
        // ArmorBreak is the default but scores -1 when it cannot be applied, so any applicable
        // later debuff replaces it. Because the enemy passed the eligibility check, the chosen
        // debuff can always be applied.
        float highestDebuffRoll = ((!monster.BuffManager.CanApplyDebuff(BuffManager.DebuffType.ArmorBreak, caster)) ? (-1f) : Random.Range(0f, 1f));
        if (monster.BuffManager.CanApplyDebuff(BuffManager.DebuffType.Weakness, caster))
        {
            float weaknessRoll = Random.Range(0f, 1f);
            if (weaknessRoll > highestDebuffRoll)
            {
                debuffType = BuffManager.DebuffType.Weakness;
                highestDebuffRoll = weaknessRoll;
            }
        }
        if (monster.BuffManager.CanApplyDebuff(BuffManager.DebuffType.Poison, caster))
        {
            float poisonRoll = Random.Range(0f, 1f);
            if (poisonRoll > highestDebuffRoll)
            {
                debuffType = BuffManager.DebuffType.Poison;
                highestDebuffRoll = poisonRoll;
            }
        }
        monster.BuffManager.AddDebuff(caster, debuffType, null, false);
    }
}
