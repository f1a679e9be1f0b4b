/// <summary>
/// When an ally applies a debuff to an enemy outside a preview, the applier gains ChargeStacks
/// Charge stacks. A null action counts as a real application, and the overlay shows Charge.
/// </summary>
public class PassiveSupremacy : PassiveSkill
{
    public int ChargeStacks = 2;

    public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
    {
        return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Charge);
    }

    public override void OnAllyApplyDebuffToEnemy(Monster applier, BaseAction action, Monster target, BuffManager.DebuffType debuffType, float intensity)
    {
        if (action == null || !IsPreview(action))
        {
            applier.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Charge, ChargeStacks, true);
        }
    }
}
