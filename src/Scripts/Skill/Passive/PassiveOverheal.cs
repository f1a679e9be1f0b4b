/// <summary>
/// Turns the part of an ally's heal that exceeds the target's missing health into a shield worth
/// ConversionAmount of that excess.
/// </summary>
public class PassiveOverheal : PassiveSkill
{
    public float ConversionAmount = 0.3f;
    
    public override void OnAllyHeal(Monster monster, Monster target, int healValue, bool isHealingLink)
    {
        // Example: a heal of 100 on a target missing 40 gives round(60 × 0.3) = 18. A heal that
        // doesn't cover the gap gives zero or less, and no shield is added.
        int shieldAmount = UnityEngine.Mathf.RoundToInt((healValue - (target.MaxHealth - target.CurrentHealth)) * ConversionAmount);
        
        if (shieldAmount > 0)
            target.AddShield(monster, shieldAmount);
    }
}
