/// <summary>
/// Shows the Age overlay, and adds one Age stack after each action that finishes with ActionCount
/// at or above the actionCount stat.
/// </summary>
public class PassiveAging : PassiveSkill
{
	public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
	{
		return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Age);
	}

	public override void OnActionFinished(Monster monster, BaseAction action)
	{
		if (monster.ActionCount >= monster.CurrentStats.actionCount)
		{
			monster.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Age, 1, true);
		}
	}
}
