/*
 * Describes an elemental resistance buff selected by the public Resistance field. Each property
 * switches on that field to pick the icon key, localized name and description for Earth, Fire,
 * Water or Wind. Any other element value yields empty strings for all three. No stat change is
 * applied here, and the text is looked up in the UI localization table rather than the buff
 * tables.
 */
using UnityEngine;

public class ResistanceBuff : SpecialBuff
{
    public EElement Resistance;

    public override string Icon {
        get {
            switch (Resistance)
            {
                case EElement.Earth:
                    return "buff_earthResistance";
                case EElement.Fire:
                    return "buff_fireResistance";
                case EElement.Water:
                    return "buff_waterResistance";
                case EElement.Wind:
                    return "buff_windResistance";
            }

            // Element values outside the four cases fall through to an empty icon key.
            return string.Empty;
        }
    }

    public override string Name {
        get {
            switch (Resistance)
            {
                case EElement.Earth:
                    return Utils.LOCA("Earth Resistance", ELoca.UI);
                case EElement.Fire:
                    return Utils.LOCA("Fire Resistance", ELoca.UI);
                case EElement.Water:
                    return Utils.LOCA("Water Resistance", ELoca.UI);
                case EElement.Wind:
                    return Utils.LOCA("Wind Resistance", ELoca.UI);
            }

            return string.Empty;
        }
    }

    public override string Description {
        get {
            switch (Resistance)
            {
                case EElement.Earth:
                    // The {50%} placeholder is part of the localization key itself, and
                    // Utils.Format is never called on it, so the braces reach LOCA unchanged.
                    return Utils.LOCA("Earth damage reduced by {50%}", ELoca.UI);
                case EElement.Fire:
                    return Utils.LOCA("Fire damage reduced by {50%}", ELoca.UI);
                case EElement.Water:
                    return Utils.LOCA("Water damage reduced by {50%}", ELoca.UI);
                case EElement.Wind:
                    return Utils.LOCA("Wind damage reduced by {50%}", ELoca.UI);
            }

            return string.Empty;
        }
    }
}
