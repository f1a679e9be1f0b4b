/*
 * When an ally of TypeRestriction applies a debuff to an enemy or a buff to anyone, that ally
 * shields itself.
 */
using UnityEngine;

public class PassiveTricksterSpirit : PassiveSkill
{
    public EMonsterType TypeRestriction;

    public float ShieldAmount = 0.03f;

    public override void OnAllyApplyDebuffToEnemy(Monster applier, BaseAction action, Monster target, BuffManager.DebuffType debuffType, float intensity)
    {
        // Only preview actions are skipped; a null action is treated as real.
        if (action != null && IsPreview(action))
        {
            return;
        }
        if (applier.IsType(TypeRestriction))
        {
            // MaxHealth 500, ShieldAmount 0.03 and intensity 2 give a shield of 30.
            int amount = Mathf.RoundToInt((float)applier.MaxHealth * ShieldAmount * intensity);
            applier.AddShield(applier, amount, true);
        }
    }

    /// <summary>
    /// This callback receives no action, so no preview check takes place here. The shield uses the
    /// same formula as above.
    /// </summary>
    public override void OnAllyApplyBuff(Monster applier, Monster target, BuffManager.BuffType buffType, float intensity)
    {
        if (applier.IsType(TypeRestriction))
        {
            int amount = Mathf.RoundToInt((float)applier.MaxHealth * ShieldAmount * intensity);
            applier.AddShield(applier, amount, true);
        }
    }
}
