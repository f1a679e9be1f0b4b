/*
 * Aura equipment that makes debuffs stronger against enemies by scaling each enemy's
 * debuffMultiplicator by 1 + DebuffModifier. The default 0.1 gives ×1.1, shown in the tooltip as
 * 10%.
 */
using UnityEngine;
public class EquipmentImproveDebuffs : Equipment
{
	public override void CalculateEnemyStats(Monster monster)
	{
		MonsterStats currentStats = monster.CurrentStats;
		currentStats.debuffMultiplicator *= 1f + this.DebuffModifier;
		monster.CurrentStats = currentStats;
	}

	public override string GetTooltip(int variation)
	{
		string text = base.GetTooltip(variation);
		if (text != string.Empty)
		{
			text += "\n";
		}
        text = text + GameDefines.FormatTextAsAura(Utils.LOCA("Unique Aura", ELoca.UI)) + ":" + GameDefines.GetSpaceChar();
        text += string.Format(Utils.LOCA("Debuffs are {0} more effective against enemies.", ELoca.UI), GameDefines.FormatTextAsInfo(this.DebuffModifier * 100f + "%", false));
		return text;
	}

	public float DebuffModifier = 0.1f;
}
