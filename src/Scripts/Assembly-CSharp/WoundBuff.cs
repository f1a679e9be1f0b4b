/*
 * Wound scales received healing by 0.6 per stack, compounding. Once OnHeal has been called,
 * EndsOnTurnEnd reports true, so the buff can end at turn end only after healing has arrived.
 */
using UnityEngine;

public class WoundBuff : SpecialBuff
{
    private bool receivedHealing = false;

    public override string Icon {
        get { return "wound"; }
    }

    public override string Name {
        get { return Utils.LOCA("Wound", ELoca.Buffs); }
    }

    public override string Description {
        get { return Utils.Format(Utils.LOCA("Reduces all healing this Monster receives by {0%}. Removed at the end of the turn after healing was received.", ELoca.BuffDescription), 0.4f); }
    }

    public override bool EndsOnTurnEnd {
        get { return receivedHealing; }
    }

    public override bool IsNegative {
        get { return true; }
    }

    public override void CalculateCurrentStats(Monster monster)
    {
        MonsterStats stats = monster.CurrentStats;

        // Example: 2 stacks multiply receiveHealMultiplicator by 0.6^2 = 0.36.
        stats.receiveHealMultiplicator *= Mathf.Pow(0.6f, Stacks);

        monster.CurrentStats = stats;
    }

    public override void OnHeal()
    {
        // Nothing in this class resets the flag, so after one heal the buff keeps reporting that
        // it ends on turn end.
        receivedHealing = true;
    }
}
