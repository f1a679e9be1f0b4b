/// <summary>
/// 注能亢进
/// </summary>
public class PassiveRelentless : PassiveSkill
{
	public float ManaReduction = 0.2f;

	/// <summary>
	/// Lowers the mana modifier by ManaReduction for every action, with no condition.
	/// </summary>
	public override float GetManaModifier(BaseAction action, Monster monster)
	{
		return -this.ManaReduction;
	}
}
