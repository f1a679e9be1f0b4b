/*
 * Scales DefenseBypass by 1 minus BypassAmount: on the owner when this is not an aura, on team
 * members of TypeRestriction when it is.
 */
using UnityEngine;

public class PassiveArmorBypass : PassiveSkill
{
	public float BypassAmount = 0.2f;

	public EMonsterType TypeRestriction;

	public override void OnCalculateStats(Monster monster)
	{
		if (IsAura)
			return;

		MonsterStats stats = monster.CurrentStats;

		// With 0.2 this keeps 80% of the current value.
		stats.DefenseBypass *= (1 - BypassAmount);

		monster.CurrentStats = stats;
	}

	public override void OnCalculateTeamMonsterStats(Monster monster)
	{
		if (!IsAura)
			return;

		if (monster.IsType(TypeRestriction))
		{
			MonsterStats stats = monster.CurrentStats;

			stats.DefenseBypass *= (1 - BypassAmount);

			monster.CurrentStats = stats;
		}
	}
}
