/// <summary>
/// After the owner is attacked, puts one stack of the configured special buff on the attacker; the
/// same buff is shown as an overlay.
/// </summary>
public class PassiveSpecialBuffOnGettingHit : PassiveSkill
{
	public BuffManager.ESpecialBuff Buff;

	public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
	{
		return BuffManager.CreateSpecialBuff(this.Buff);
	}

	public override void AfterBeingAttacked(Monster target, Monster attacker)
	{
		attacker.BuffManager.AddSpecialBuff(this.Buff, 1, true);
	}
}
