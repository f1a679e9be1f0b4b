/// <summary>
/// At upkeep, every living monster returned as an ally of the owner gains ChargeStacks Charge
/// stacks, and the overlay shows Charge.
/// </summary>
public class PassiveUtopia : PassiveSkill
{
    public int ChargeStacks = 2;

    public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
    {
        return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Charge);
    }

    public override void OnMonsterUpkeep(Monster monster)
    {
        foreach (Monster alliedMonster in CombatController.Instance.GetAlliedMonsters(monster))
        {
            if (!alliedMonster.IsDead())
            {
                alliedMonster.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Charge, ChargeStacks, true);
            }
        }
    }
}
