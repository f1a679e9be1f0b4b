/*
 * Power Focus raises the monster's damage multiplier by DamageBonus, a value set from outside. The
 * caster loses one stack after any finished action that has an ActionDamage component.
 */
using UnityEngine;

public class PowerFocusBuff : SpecialBuff
{
    public float DamageBonus { get; set; }

    public override string Icon {
        get { return "powerFocus"; }
    }

    public override string Name {
        get { return Utils.LOCA("Power Focus", ELoca.Buffs); }
    }

    public override string Description {
        get {
            return Utils.Format(Utils.LOCA("Increases Damage of the next attack by {0%}", ELoca.BuffDescription), DamageBonus);
        }
    }

    public override void OnActionFinished(BaseAction action)
    {
        if (action.GetComponent<ActionDamage>() != null)
        {
            action.Caster.BuffManager.RemoveSpecialBuff(BuffManager.ESpecialBuff.PowerFocus, 1, false);
        }
    }

    public override void CalculateCurrentStats(Monster monster)
    {
        MonsterStats stats = monster.CurrentStats;
        // The bonus does not scale with Stacks: a DamageBonus of 0.5 gives ×1.5 whatever the stack
        // count is.
        stats.damageMultiplicator *= (1.0f + DamageBonus);
        monster.CurrentStats = stats;
    }
}
