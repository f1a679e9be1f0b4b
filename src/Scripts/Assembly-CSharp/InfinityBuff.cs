/*
 * Infinity multiplies damage by 1.25 per stack, compounding, so 2 stacks give 1.5625×. For
 * monsters that are not keeper monsters it also halves regenMultiplicator, then writes the
 * modified stats copy back to the monster.
 */
using UnityEngine;

public class InfinityBuff : SpecialBuff
{
    public override string Icon {
        get { return "infinity"; }
    }

    public override string Name {
        get { return Utils.LOCA("Infinity", ELoca.Buffs); }
    }

    public override string Description {
        get { return Utils.Format(Utils.LOCA("Increases Damage dealt by {0%}", ELoca.BuffDescription), 0.25f); }
    }

    public override void CalculateCurrentStats(Monster monster)
    {
        MonsterStats stats = monster.CurrentStats;
        stats.damageMultiplicator *= Mathf.Pow(1.25f, Stacks);
        if(!monster.IsKeeperMonster)
        stats.regenMultiplicator *= 0.5f;
        monster.CurrentStats = stats;
    }
}
