/// <summary>
/// Raises the owner's non-critical hit damage by DamageBonus, 1.2 times by default; critical hits
/// are unchanged.
/// </summary>
public class PassiveStatic : PassiveSkill
{
	public float DamageBonus = 0.2f;

	public override void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical, EProcType procType)
	{
		if (!isCritical)
		{
			damage *= 1f + this.DamageBonus;
		}
	}
}
