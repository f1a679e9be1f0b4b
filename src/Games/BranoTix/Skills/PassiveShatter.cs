/// <summary>
/// Gives allies extra crit chance against a target: CritChanceBonus times the target's Chill
/// strength times its Debuff-element damage multiplier.
/// </summary>
public class PassiveShatter : PassiveSkill
{
	public float CritChanceBonus = 0.05f;

	public override float GetAllyCritChanceBonus(Monster target, ActionDamage action)
	{
		return this.CritChanceBonus * target.BuffManager.GetDebuffStrength(BuffManager.DebuffType.Chill) * target.SkillManager.GetDamageMultiplier(EElement.Debuff, EElement.Debuff, EElement.NoElement);
	}
}
