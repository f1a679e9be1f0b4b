/// <summary>
/// Turns regenerated mana into Charge stacks. Regenerated mana piles up in a counter stored on the
/// monster, and one Charge stack is added each time the counter passes another whole multiple of
/// ManaThreshhold. The overlay shows Charge.
/// </summary>
public class PassiveManaCharging : PassiveSkill
{
    public int ManaThreshhold = 25;
    
    public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
    {
        return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Charge);
    }

    public override void OnManaRegenerated(Monster monster, int manaAmount)
    {
        // Comparing whole quotients before and after carries leftover mana forward. Example:
        // counter 20, threshold 25, regenerating 12 gives 32; 32/25 = 1 against 20/25 = 0, so one
        // stack is added.
        int old = monster.ManaChargingCounter / this.ManaThreshhold;
        monster.ManaChargingCounter += manaAmount;
        int n = monster.ManaChargingCounter / ManaThreshhold;
        if (n > old)
            monster.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Charge, n - old);
    }
}
