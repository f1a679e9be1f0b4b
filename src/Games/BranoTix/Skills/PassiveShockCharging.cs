/// <summary>
/// Shows the configured special buff as an overlay, and gives the attacker two stacks of it each
/// time it triggers shock damage.
/// </summary>
public class PassiveShockCharging : PassiveSkill
{
	public int StackCount = 2;

	public BuffManager.ESpecialBuff Buff;

	public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
	{
		return BuffManager.CreateSpecialBuff(this.Buff);
	}

	public override void OnTriggerShockDamage(Monster attacker, Monster target, float intensity)
	{
		attacker.BuffManager.AddSpecialBuff(this.Buff, 2, true);
	}
}
