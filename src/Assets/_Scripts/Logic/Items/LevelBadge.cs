public class LevelBadge : Consumable
{
	public override bool CanBeUsedOnMonster(Monster monster)
	{
		return monster.Level < GetTargetLevel();
	}

	// Levels up through AddExp, so every level grants its skill point as usual.
	public override void Use(Monster monster)
	{
		int targetLevel = GetTargetLevel();
		while (monster.Level < targetLevel && monster.AddExp(monster.ExpNeeded - monster.CurrentExp))
		{
		}
		monster.CalculateCurrentStats();
	}

	// One badge replaced the old fixed-level ones (Prefabs.LevelBadgesToBeReplaced), so the level follows the
	// player's progress: the level a newly hatched monster starts at.
	protected int GetTargetLevel()
	{
		return PlayerController.Instance.Monsters.GetHighestHatchableLevel();
	}
}
