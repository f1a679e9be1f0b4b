using UnityEngine;

public class PassiveWarlockHealing : PassiveSkill
{
    public float Chance = 0.1f;

    public override void OnHealTarget(Monster caster, Monster target, float healAmount, bool isCritical)
    {
        Monster monster = null;
        float num = -1f;
        foreach (Monster oppositeMonster in CombatController.Instance.GetOppositeMonsters(caster))
        {
            if (!oppositeMonster.IsDead() && (oppositeMonster.BuffManager.CanApplyDebuff(BuffManager.DebuffType.ArmorBreak, caster) || oppositeMonster.BuffManager.CanApplyDebuff(BuffManager.DebuffType.Weakness, caster) || oppositeMonster.BuffManager.CanApplyDebuff(BuffManager.DebuffType.Poison, caster)))
            {
                float num2 = Random.Range(0f, 1f);
                if (num2 > num)
                {
                    monster = oppositeMonster;
                    num = num2;
                }
            }
        }
        if (!(monster != null) || !(Random.Range(0f, 1f) < Chance * monster.CurrentStats.DebuffProbability))
        {
            return;
        }
        BuffManager.DebuffType debuffType = BuffManager.DebuffType.ArmorBreak;
        float num3 = ((!monster.BuffManager.CanApplyDebuff(BuffManager.DebuffType.ArmorBreak, caster)) ? (-1f) : Random.Range(0f, 1f));
        if (monster.BuffManager.CanApplyDebuff(BuffManager.DebuffType.Weakness, caster))
        {
            float num4 = Random.Range(0f, 1f);
            if (num4 > num3)
            {
                debuffType = BuffManager.DebuffType.Weakness;
                num3 = num4;
            }
        }
        if (monster.BuffManager.CanApplyDebuff(BuffManager.DebuffType.Poison, caster))
        {
            float num5 = Random.Range(0f, 1f);
            if (num5 > num3)
            {
                debuffType = BuffManager.DebuffType.Poison;
                num3 = num5;
            }
        }
        monster.BuffManager.AddDebuff(caster, debuffType, null, false);
    }
}
