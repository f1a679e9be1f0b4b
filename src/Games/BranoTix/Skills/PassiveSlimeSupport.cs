/// <summary>
/// For team monsters of TypeRestriction (Slime by default), multiplies both the heal and shield
/// multipliers by 1 + IncreaseAmount, 1.15 by default.
/// </summary>
public class PassiveSlimeSupport : PassiveSkill
{
	public float IncreaseAmount = 0.15f;

	public EMonsterType TypeRestriction = EMonsterType.Slime;

	public override void OnCalculateTeamMonsterStats(Monster monster)
	{
		if (monster.IsType(this.TypeRestriction))
		{
			MonsterStats currentStats = monster.CurrentStats;
			currentStats.healMultiplicator *= 1f + this.IncreaseAmount;
			currentStats.shieldMultiplicator *= 1f + this.IncreaseAmount;
			monster.CurrentStats = currentStats;
		}
	}
}
