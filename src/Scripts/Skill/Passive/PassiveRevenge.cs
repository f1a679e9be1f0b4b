/// <summary>
/// 复仇
/// </summary>
public class PassiveRevenge : PassiveSkill
{
	public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
	{
		return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Charge);
	}

	/// <summary>
	/// Every real hit adds one Charge stack to the monster that was hit, and the overlay shows
	/// Charge. The damage itself is left unchanged.
	/// </summary>
	public override void OnBeingHit(ActionDamage action, Monster target, Monster attacker, ref float damage)
	{
		if (action.IsPreview())
			return;
		target.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Charge, 1);
	}
}
