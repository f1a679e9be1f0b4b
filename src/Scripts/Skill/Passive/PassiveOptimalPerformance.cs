public class PassiveOptimalPerformance : PassiveSkill
{
    public float DamageReduction = 0.15f;
    public float DebuffReduction = 0.15f;
	public EMonsterType TypeRestriction = EMonsterType.Mechanical;

	public override void OnCalculateTeamMonsterStats(Monster monster)
	{
        foreach (Monster monster1 in CombatController.Instance.GetAlliedMonsters(monster))
        {
	        if (monster1.IsType(this.TypeRestriction) && monster1.Shield > 0)
	        {
		        MonsterStats stats = monster1.CurrentStats;
		        stats.debuffMultiplicator *= 1f - this.DebuffReduction;
		        stats.damageReduction *= 1f - this.DamageReduction;
		        monster1.CurrentStats = stats;
	        }
        }
	}
}
