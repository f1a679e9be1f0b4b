/*
 * Display data for the Redirect buff, plus RedirectTo, a settable monster reference. This class
 * contains no redirection logic.
 */
using UnityEngine;

public class RedirectBuff : SpecialBuff
{
    public override string Icon {
        get { return "redirect"; }
    }

    public override string Name {
        get { return Utils.LOCA("Redirect", ELoca.Buffs); }
    }

    public override string Description {
        get { return Utils.LOCA("Redirects the next attack to the protecting monster", ELoca.BuffDescription); }
    }

    public Monster RedirectTo { get; set; }
}
