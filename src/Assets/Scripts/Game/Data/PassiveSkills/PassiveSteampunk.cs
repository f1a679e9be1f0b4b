/*
 * After an ally of a matching type finishes a non-preview action, adds the configured debuff
 * (Shock by default) to one randomly chosen living enemy that can receive it. The same debuff is
 * reported as the skill's overlay.
 */
using UnityEngine;

public class PassiveSteampunk : PassiveSkill
{
    public EMonsterType TypeRestrition = EMonsterType.Mechanical;

    public EMonsterType TypeRestrition2;

    public BuffManager.DebuffType Debuff = BuffManager.DebuffType.Shock;

    protected System.Collections.Generic.List<BuffManager.DebuffType> overlayDebuffs = new System.Collections.Generic.List<BuffManager.DebuffType>();

    public override System.Collections.Generic.List<BuffManager.DebuffType> GetOverlayDebuffs()
    {
        if (overlayDebuffs.Count == 0)
        {
            overlayDebuffs.Add(Debuff);
        }
        return overlayDebuffs;
    }

    public override void OnAllyActionFinished(Monster monster, BaseAction action)
    {
        // The ally must match TypeRestrition, or TypeRestrition2 when that is not None. With None
        // as the second type, only the first type counts.
        if (!monster.IsType(TypeRestrition) && (TypeRestrition2 == EMonsterType.None || !monster.IsType(TypeRestrition2)))
        {
            return;
        }
        if (IsPreview(action))
        {
            return;
        }
        Monster debuffTarget = null;
        // Each eligible enemy draws a uniform roll and the highest roll wins, so every eligible
        // enemy has an equal chance. Starting at -1 means the first eligible enemy is always
        // taken. If no enemy is eligible, nothing is applied.
        float highestRoll = -1f;
        foreach (Monster oppositeMonster in CombatController.Instance.GetOppositeMonsters(monster))
        {
            if (!oppositeMonster.IsDead() && oppositeMonster.BuffManager.CanApplyDebuff(Debuff, monster))
            {
                float roll = Random.Range(0f, 1f);
                if (roll > highestRoll)
                {
                    highestRoll = roll;
                    debuffTarget = oppositeMonster;
                }
            }
        }
        if (debuffTarget != null)
        {
            debuffTarget.BuffManager.AddDebuff(monster, Debuff, null, false);
        }
    }
}
