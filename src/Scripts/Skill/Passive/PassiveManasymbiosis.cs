/// <summary>
/// Gives the monster ManaAmount mana each time the OnHeal hook fires for it.
/// </summary>
public class PassiveManasymbiosis : PassiveSkill
{
    public int ManaAmount = 5;
    
	public override void OnHeal(Monster monster)
	{
		monster.ModifyMana(ManaAmount, true, false);
	}
}
