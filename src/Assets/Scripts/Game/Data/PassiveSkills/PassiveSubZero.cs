/// <summary>
/// Scales an ally's hit by 1 + DamageBonus × the target's Chill strength × its debuff multiplier.
/// For example, strength 2 at multiplier 1 gives ×1.2.
/// </summary>
public class PassiveSubZero : PassiveSkill
{
    public float DamageBonus = 0.1f;

    public override void OnAllyActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical, EProcType procType)
    {
        damage *= 1f + DamageBonus * (float)target.BuffManager.GetDebuffStrength(BuffManager.DebuffType.Chill) * target.SkillManager.GetDamageMultiplier(EElement.Debuff, EElement.Debuff, EElement.NoElement);
    }
}
