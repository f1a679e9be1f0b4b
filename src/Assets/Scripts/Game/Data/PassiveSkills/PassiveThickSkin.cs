/// <summary>
/// Hits whose element multiplier on the target exceeds 1.3 deal DamageBonus more damage. All other
/// hits are cut by DamageReduction, scaled by the attacker's reduction bypass.
/// </summary>
public class PassiveThickSkin : PassiveSkill
{
    public float DamageBonus = 0.1f;

    public float DamageReduction = 0.2f;

    public override void OnBeingHit(ActionDamage action, Monster target, Monster attacker, ref float damage)
    {
        if (target.SkillManager.GetDamageMultiplier(action.Element, action.TypeElement, EElement.NoElement) > 1.3f)
        {
            damage *= 1f + DamageBonus;
        }
        else
        {
            damage *= 1f - DamageReduction * attacker.CurrentStats.DamageReductionBypass;
        }
    }
}
