/// <summary>
/// 对脆弱的敏感
/// </summary>
public class PassiveSensitivity : PassiveSkill
{
	public float DamageBonus = 0.1f;

	public override void OnAllyActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical,
		EProcType procType)
	{
        // Each point of Weakness strength on the target adds DamageBonus, scaled by the target's
        // debuff-element damage multiplier. Example: strength 2 with multiplier 1 gives × 1.2.
        damage *= 1f + this.DamageBonus * target.BuffManager.GetDebuffStrength(BuffManager.DebuffType.Weakness) * target.SkillManager.GetDamageMultiplier(EElement.Debuff, EElement.Debuff, EElement.NoElement);
	}
}
