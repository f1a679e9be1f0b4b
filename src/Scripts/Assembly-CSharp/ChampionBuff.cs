/*
 * Supplies only the Champion buff's icon, localized name and description. It overrides no stat or
 * action hook, so none of the described effects are applied here.
 */
using UnityEngine;

public class ChampionBuff : SpecialBuff
{
    public override string Icon {
        get { return "champion"; }
    }

    public override string Name {
        get { return Utils.LOCA("Champion", ELoca.Buffs); }
    }

    public override string Description {
        get { return Utils.LOCA("Increased Health, Attack & Mana Regeneration.\nCan act multiple times per turn.", ELoca.BuffDescription); }
    }
}
