/// <summary>
/// Team members of TypeRestriction that currently hold a shield have debuffMultiplicator and
/// damageReduction scaled down. With the default 0.15 values, each is multiplied by 0.85.
/// </summary>
public class PassiveOptimalPerformance : PassiveSkill
{
    public float DamageReduction = 0.15f;
    public float DebuffReduction = 0.15f;
	public EMonsterType TypeRestriction = EMonsterType.Mechanical;

	public override void OnCalculateTeamMonsterStats(Monster monster)
	{
		if (monster.IsType(this.TypeRestriction) && monster.Shield > 0)
		{
			MonsterStats stats = monster.CurrentStats;
			stats.debuffMultiplicator *= 1f - this.DebuffReduction;
			stats.damageReduction *= 1f - this.DamageReduction;
			monster.CurrentStats = stats;
		}
	}
}
