/// <summary>
/// During team stat calculation, multiplies each team monster's shield multiplier by 1 +
/// ShieldBonus, 1.1 by default.
/// </summary>
public class PassiveShieldAura : PassiveSkill
{
	public float ShieldBonus = 0.1f;

	public override void OnCalculateTeamMonsterStats(Monster monster)
	{
		MonsterStats currentStats = monster.CurrentStats;
		currentStats.shieldMultiplicator *= 1f + this.ShieldBonus;
		monster.CurrentStats = currentStats;
	}
}
