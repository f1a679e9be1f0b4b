public class SkillResetter : Consumable
{
	public override void Use(Monster monster)
	{
		monster.SkillManager.ResetSkills();
		monster.CalculateCurrentStats();
	}
}
