public class SkillPotion : Consumable
{
	public override bool CanBeUsedOnMonster(Monster monster)
	{
		return !monster.SkillManager.UsedSkillPotion;
	}

	public override void Use(Monster monster)
	{
		monster.SkillManager.UsedSkillPotion = true;
		monster.SkillManager.SkillPoints++;
	}
}
