/*
 * Applies Age as a stat modifier that scales with its stack count. CalculateCurrentStats reads the
 * monster's CurrentStats into a local copy, scales damage, damage reduction and mana regeneration,
 * and then writes the copy back.
 */
using UnityEngine;

public class AgeBuff : SpecialBuff
{
    public override string Icon {
        get { return "age"; }
    }

    public override string Name {
        get { return Utils.LOCA("Age", ELoca.Buffs); }
    }

    public override string Description {
        get {
            return Utils.Format(Utils.LOCA("+{0%} Damage, +{1%} Damage Reduction, +{2%} Mana Regeneration", ELoca.BuffDescription), 0.03f, 0.03f, 0.03f);
        }
    }

    public override void CalculateCurrentStats(Monster monster)
    {
        MonsterStats stats = monster.CurrentStats;

        stats.damageMultiplicator *= 1 + Stacks * 0.03f;
        // The reduction factor compounds per stack: 2 stacks multiply damageReduction by 0.97^2 ≈
        // 0.941.
        stats.damageReduction *= Mathf.Pow(0.97f, Stacks);
        stats.manaRegenerationMulti *= 1 + Stacks * 0.03f;

        monster.CurrentStats = stats;
    }
}
