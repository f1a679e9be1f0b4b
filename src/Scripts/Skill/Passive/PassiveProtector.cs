/// <summary>
/// Team members matching MonsterType, or MonsterType2 when it is set, get damageReduction × (1 -
/// damageReduction), which is 0.85 by default. With OnlyMassAttacks, only massAttackReduction is
/// scaled instead.
/// </summary>
public class PassiveProtector : PassiveSkill
{
	public EMonsterType MonsterType;
	public EMonsterType MonsterType2;
    public float damageReduction = 0.15f;
	public bool OnlyMassAttacks = false;

    public override void OnCalculateTeamMonsterStats(Monster monster)
	{
		// A MonsterType2 of zero turns the second type check off.
		if (monster.IsType(this.MonsterType) || (int) this.MonsterType2 != 0 && monster.IsType(this.MonsterType2))
		{
			MonsterStats stats = monster.CurrentStats;
            if (OnlyMassAttacks)
                stats.massAttackReduction *= 1f - this.damageReduction;
            else
				stats.damageReduction *= 1f - this.damageReduction;
			monster.CurrentStats = stats;
		}
	}
}
