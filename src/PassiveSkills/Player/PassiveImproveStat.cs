using UnityEngine;

// Raises a base stat (shown as bonus bars) or, for the other stats, the current stat by Value.
public class PassiveImproveStat : PassiveSkill
{
	public EStat Stat;
	public float Value;

	public bool IsBaseStat()
	{
		return Stat == EStat.Attack || Stat == EStat.Magic || Stat == EStat.Defense || Stat == EStat.Health || Stat == EStat.Mana;
	}

	public override void OnCalculateBaseStats(Monster monster)
	{
		if (!IsBaseStat())
		{
			return;
		}

		MonsterBaseStats stats = monster.CalculatedBaseStats;
		int value = Mathf.RoundToInt(Value);
		switch (Stat)
		{
			case EStat.Attack: stats.attack += value; break;
			case EStat.Magic: stats.magic += value; break;
			case EStat.Defense: stats.defense += value; break;
			case EStat.Health: stats.health += value; break;
			case EStat.Mana: stats.mana += value; break;
		}
		monster.CalculatedBaseStats = stats;
	}

	public override void OnCalculateStats(Monster monster)
	{
		if (IsBaseStat())
		{
			return;
		}

		MonsterStats stats = monster.CurrentStats;
		stats.IncreaseStat(Stat, Value);
		monster.CurrentStats = stats;
	}
}
