/// <summary>
/// 冥想
/// </summary>
public class PassiveMeditate : PassiveSkill
{
    public int ChargeStacks = 5;

    public override void OnActionFinished(Monster monster, BaseAction action)
    {
        // Only actions without an ActionDamage component grant the ChargeStacks Charge stacks.
        if (!action.gameObject.GetComponent<ActionDamage>())
            monster.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Charge, this.ChargeStacks);
    }
}
