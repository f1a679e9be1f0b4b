/// <summary>
/// At combat start, the owner registers an upkeep trigger on each monster returned by
/// GetAlliedMonsters. When a trigger executes, its holder gains a random buff whose source chain is
/// this skill and the owner.
/// </summary>
public class PreparationUpkeepTrigger : AbstractUpkeepTrigger
{
	private PassiveSkill skill;
	private Monster initiator;

	/// <summary>
	/// initiator is the skill's owner; it is kept so the buff source can name it at upkeep.
	/// </summary>
	public PreparationUpkeepTrigger(Monster initiator, PassiveSkill skill)
	{
		this.initiator = initiator;
		this.skill = skill;
	}

	public override void Execute()
	{
		this.Monster.BuffManager.AddRandomBuff(new BuffSourceChain(skill, initiator));
	}
}

public class PassivePreparation : PassiveSkill
{
    public override void OnCombatStart(Monster monster, bool isBackup)
	{
		foreach (Monster ally in GameController.Instance.Combat.GetAlliedMonsters(monster))
			ally.AddUpkeepTrigger(new PreparationUpkeepTrigger(monster, this), 0.5f);
	}
}
