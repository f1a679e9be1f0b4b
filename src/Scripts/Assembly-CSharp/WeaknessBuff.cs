/*
 * Describes an elemental weakness buff selected by the public Weakness field. Each property
 * switches on that field to pick the icon key, localized name and description for Earth, Fire,
 * Water or Wind. Any other element value yields empty strings for all three. No stat change is
 * applied here, and the text is looked up in the UI localization table rather than the buff
 * tables.
 */
using UnityEngine;

public class WeaknessBuff : SpecialBuff
{
    public EElement Weakness;

    public override string Icon {
        get {
            switch (Weakness)
            {
                case EElement.Earth:
                    return "buff_earthWeakness";
                case EElement.Fire:
                    return "buff_fireWeakness";
                case EElement.Water:
                    return "buff_waterWeakness";
                case EElement.Wind:
                    return "buff_windWeakness";
            }

            // Element values outside the four cases fall through to an empty icon key.
            return string.Empty;
        }
    }

    public override string Name {
        get {
            switch (Weakness)
            {
                case EElement.Earth:
                    return Utils.LOCA("Earth Weakness", ELoca.UI);
                case EElement.Fire:
                    return Utils.LOCA("Fire Weakness", ELoca.UI);
                case EElement.Water:
                    return Utils.LOCA("Water Weakness", ELoca.UI);
                case EElement.Wind:
                    return Utils.LOCA("Wind Weakness", ELoca.UI);
            }

            return string.Empty;
        }
    }

    public override string Description {
        get {
            switch (Weakness)
            {
                case EElement.Earth:
                    // The {50%} placeholder is part of the localization key itself, and
                    // Utils.Format is never called on it, so the braces reach LOCA unchanged.
                    return Utils.LOCA("Earth damage increased by {50%}", ELoca.UI);
                case EElement.Fire:
                    return Utils.LOCA("Fire damage increased by {50%}", ELoca.UI);
                case EElement.Water:
                    return Utils.LOCA("Water damage increased by {50%}", ELoca.UI);
                case EElement.Wind:
                    return Utils.LOCA("Wind damage increased by {50%}", ELoca.UI);
            }

            return string.Empty;
        }
    }
}
