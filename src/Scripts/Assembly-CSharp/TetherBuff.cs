/*
 * Tether multiplies damage by 0.95 per stack and subtracts 1 − 0.9^Stacks from dodge chance, both
 * compounding with stack count. The caster loses one stack after each finished action, whatever
 * kind of action it was.
 */
using UnityEngine;

public class TetherBuff : SpecialBuff
{
    private bool receivedHealing;

    public override string Icon {
        get { return "tether"; }
    }

    public override string Name {
        get { return Utils.LOCA("Tether", ELoca.Buffs); }
    }

    public override string Description {
        get { return Utils.Format(Utils.LOCA("Decreases chance to dodge by {0%} and damage dealt by {1%}. Every action removes one stack of Tether.", ELoca.BuffDescription), 0.1f, 0.05f); }
    }

    public override bool IsNegative {
        get { return true; }
    }

    public override void CalculateCurrentStats(Monster monster)
    {
        MonsterStats stats = monster.CurrentStats;

        stats.damageMultiplicator *= Mathf.Pow(0.95f, Stacks);
        // Dodge drops by an absolute amount, not a factor: 2 stacks subtract 1 − 0.81 = 0.19 from
        // dodgeChance.
        stats.dodgeChance -= 1 - Mathf.Pow(0.9f, Stacks);

        monster.CurrentStats = stats;
    }

    public override void OnActionFinished(BaseAction action)
    {
        action.Caster.BuffManager.RemoveSpecialBuff(BuffManager.ESpecialBuff.Tether, 1, false);
    }
}
