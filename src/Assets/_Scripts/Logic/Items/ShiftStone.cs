public class ShiftStone : Consumable
{
	public enum EStoneType
	{
		ShiftStone,
		SwitchStone,
		ClearStone
	}

	public EStoneType StoneType;

	public override bool CanBeUsedOnMonster(Monster monster)
	{
		if (StoneType == EStoneType.ShiftStone)
		{
			return monster.Shift == EShift.Normal;
		}
		return monster.Shift != EShift.Normal;
	}

	// Shift and switch stones are applied by MonsterShiftMenu before the item is used up; only the clear stone acts here.
	public override void Use(Monster monster)
	{
		if (StoneType == EStoneType.ClearStone)
		{
			monster.SetShift(EShift.Normal);
			monster.CalculateCurrentStats();
		}
	}
}
