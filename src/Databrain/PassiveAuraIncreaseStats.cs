/*
 * Raises up to two stats of team members of MonsterType, either by multiplying or by adding.
 */
using UnityEngine;

public class PassiveAuraIncreaseStats : PassiveSkill
{
	public EStat Stat;
	public float IncreaseValue = 0.05f;

	public EStat Stat2;
	public float IncreaseValue2;

	public bool IsMultiplicator;

	public EMonsterType MonsterType;

	public override void OnCalculateTeamMonsterStats(Monster monster)
	{
		if (monster.IsType(MonsterType))
		{
			IncreaseStat(monster, IncreaseValue, Stat);
			IncreaseStat(monster, IncreaseValue2, Stat2);
		}
	}

	private void IncreaseStat(Monster monster, float value, EStat stat)
	{
		// A zero value skips the stat, so Stat2 can be left unused.
		if (value == 0)
			return;

		MonsterStats stats = monster.CurrentStats;

		if (IsMultiplicator)
		{
			// Multiplying compounds, so 0.05 turns a multiplier of 1.2 into 1.26; otherwise the
			// value is added to the flat stat.
			stats.SetMultiplicator(stat, stats.GetMultiplicator(stat) * (1 + value));
		}
		else
		{
			stats.SetStat(stat, stats.GetStat(stat) + value);
		}

		monster.CurrentStats = stats;
	}
}
