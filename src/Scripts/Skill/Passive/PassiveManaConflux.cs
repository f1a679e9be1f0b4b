/// <summary>
/// Turns mana spent by allies into Charge stacks on the owner. The spent amount piles up in a
/// counter stored on the monster, and one Charge stack is added per whole StackPerManaSpent
/// crossed.
/// </summary>
public class PassiveManaConflux : PassiveSkill
{
    public int StackPerManaSpent = 150;

    public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
    {
        return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Charge);
    }

    public override void OnAllyManaSpent(Monster monster, Monster ally, int manaAmount, int originalCost, bool triggerManaDonor)
    {
        // Example: counter 140 with 150 per stack; an ally spending 170 brings it to 310. 310/150
        // = 2 against 140/150 = 0, so two stacks are added at once.
        int old = monster.ManaConfluxCounter / this.StackPerManaSpent;
        monster.ManaConfluxCounter += manaAmount;
        int n = monster.ManaConfluxCounter / StackPerManaSpent;
        if (n > old)
            monster.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Charge, n - old);
    }
}
