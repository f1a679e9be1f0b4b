/*
 * Charge stacks are spent when a non-preview damage action starts, or a non-preview heal action if
 * the caster has PassiveChargedHealing. ConsumeCharges records the current stack count on the
 * caster's BuffManager. It then removes either all stacks or, with PassiveSlowBurn, a third of
 * them rounded down, and reports the consumed count to the caster's skills.
 */
using UnityEngine;

public class ChargeBuff : SpecialBuff
{
    public override string Icon {
        get { return "charge"; }
    }

    public override string Name {
        get { return Utils.LOCA("Charge", ELoca.Buffs); }
    }

    public override string Description {
        get { return Utils.Format(Utils.LOCA("Increases Damage of the next attack by {0%}", ELoca.BuffDescription), 0.03f); }
    }

    public override void OnActionDamageStarted(ActionDamage action, bool isPreview)
    {
        if (isPreview == false)
            ConsumeCharges(action.Action);
    }

    public override void OnActionHealStarted(ActionHeal action, bool isPreview)
    {
        if (isPreview == false && action.Action.Caster.SkillManager.HasPassiveSkill(typeof(PassiveChargedHealing)))
            ConsumeCharges(action.Action);
    }

    public void ConsumeCharges(BaseAction action)
    {
        // This is saved before any removal, so the BuffManager still holds the count from the
        // start of the action.
        action.Caster.BuffManager.ChargeStackAtStartOfAction = Stacks;

        int consumedStacks = 0;

        if (action.Caster.SkillManager.HasPassiveSkill(typeof(PassiveSlowBurn)))
        {
            // Example: 10 stacks with PassiveSlowBurn consume FloorToInt(10 / 3.0) = 3 and leave
            // 7.
            consumedStacks = Mathf.FloorToInt((float)action.Caster.BuffManager.GetSpecialBuffStacks(BuffManager.ESpecialBuff.Charge) / 3.0f);
            action.Caster.BuffManager.RemoveSpecialBuff(BuffManager.ESpecialBuff.Charge, consumedStacks, false);
        }
        else
        {
            consumedStacks = Stacks;
            action.Caster.BuffManager.RemoveSpecialBuff(BuffManager.ESpecialBuff.Charge, 0, false);
        }

        action.Caster.SkillManager.OnConsumeCharges(consumedStacks);
    }
}
