/*
 * Consumable fed to a monster that adds Amount to one stat. Use passes the food to Monster.Feed,
 * and CalculateMonsterStats adds the bonus.
 */
using UnityEngine;
public class Food : Consumable
{
	public override string GetTooltip(int variation = 0)
	{
		string value = this.Amount.ToString();
		// Crit stats are fractions, so 0.05 is displayed as 5%.
		if (this.Stat == EStat.CritDamage || this.Stat == EStat.CritChance)
		{
			value = this.Amount * 100f + "%";
		}
		return Utils.GetStatName(this.Stat) + " +" + GameDefines.FormatTextAsInfo(value, false);
	}

	public override void Use(Monster monster)
	{
		monster.Feed(this);
	}

	public void CalculateMonsterStats(Monster monster)
	{
		MonsterStats currentStats = monster.CurrentStats;
		currentStats.SetStat(this.Stat, currentStats.GetStat(this.Stat) + this.Amount);
		monster.CurrentStats = currentStats;
	}

	public int Level = 1;

	public EStat Stat;

	public float Amount;
}
