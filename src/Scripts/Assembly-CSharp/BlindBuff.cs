/*
 * Supplies the Blind debuff's icon, localized name, negative flag and a description formatted with
 * a 0.5 miss chance. No miss logic or stack removal is in this class.
 */
using UnityEngine;

public class BlindBuff : SpecialBuff
{
    public override string Icon {
        get { return "blind"; }
    }

    public override string Name {
        get { return Utils.LOCA("Blind", ELoca.Buffs); }
    }

    public override string Description {
        get { return Utils.Format(Utils.LOCA("Attack hits have a {0%} chance to miss. Every missed hit removes a stack of Blind.", ELoca.BuffDescription), 0.5f); }
    }

    public override bool IsNegative {
        get { return true; }
    }
}
