/*
 * Equipment that heals its wearer once on the first critical hit of an attack. The heal uses the
 * caster's heal multiplicator and the crit multiplier.
 */
using System;
using UnityEngine;
public class EquipmentHeal : Equipment
{
	public override void OnCriticalHit(ActionDamage action, float multiplier)
	{
		if (this.HealType == EquipmentHeal.EHealType.OnFirstCriticalHit && !action.Action.Caster.TriggeredEquipmentHeal)
		{
			// Example: HealAmount 20 with heal multiplicator 1.1 and multiplier 1.5 heals
			// RoundToInt(33) = 33.
			action.Action.Caster.Heal(action.Action.Caster, Mathf.RoundToInt((float)this.HealAmount * action.Action.Caster.CurrentStats.GetHealMultiplicator(action.Action.Caster) * multiplier), true, false, false);
			// Setting the flag makes later crits skip the heal while it stays true. This class
			// only sets it and never clears it.
			action.Action.Caster.TriggeredEquipmentHeal = true;
		}
	}

	public override string GetTooltip(int variation)
	{
		string text = base.GetTooltip(variation);
		if (text != string.Empty)
		{
			// Weapons continue the line after a point character, matching the heal-bonus layout in
			// the base tooltip; other gear starts a new line.
			if (this.Type == EquipmentType.Weapon)
			{
				text += GameDefines.GetPointChar() + GameDefines.GetSpaceChar();
			}
			else
			{
				text += "\n";
			}
		}
		EquipmentHeal.EHealType healType = this.HealType;
		if (healType == EquipmentHeal.EHealType.OnFirstCriticalHit)
		{
			text += string.Format(Utils.LOCA("Heal self for {0} on the first critical hit of an attack.", ELoca.UI), GameDefines.FormatTextAsInfo(this.HealAmount.ToString(), false));
		}
		return text;
	}

	public int HealAmount;

	public EquipmentHeal.EHealType HealType;

	public enum EHealType
	{
		OnFirstCriticalHit
	}
}
