/*
 * Equipment that raises the maximum stack count of selected buff types. GetBuffStackCountIncrease
 * returns StackIncrease for any type in BuffStacks and 0 otherwise. The tooltip joins the listed
 * buff names with " + " after the base stat text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class EquipmentBuffStacks : Equipment
{
	public override int GetBuffStackCountIncrease(BuffManager.BuffType buffType)
	{
		if (this.BuffStacks.Contains(buffType))
		{
			return this.StackIncrease;
		}
		return 0;
	}

	public override string GetTooltip(int variation)
	{
		string tooltip = base.GetTooltip(variation);
		if (tooltip != string.Empty)
		{
			tooltip += " - ";
		}
		string buffNames = string.Empty;
		using (List<BuffManager.BuffType>.Enumerator enumerator = this.BuffStacks.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				BuffManager.BuffType buffType = enumerator.Current;
				// A separator is added only between names, so one listed buff gives no "+".
				if (buffNames != string.Empty)
				{
					buffNames = buffNames + GameDefines.GetSpaceChar() + "+" + GameDefines.GetSpaceChar();
				}
				buffNames += GameDefines.FormatTextAsInfo(BuffManager.GetBuffName(buffType), false);
			}
		}
		tooltip += string.Format(Utils.LOCA("Allows this monster to receive an additional stack of {0} (Additional stacks are only half as strong)", ELoca.UI), buffNames);
		return tooltip;
	}

	public int StackIncrease = 1;

	public List<BuffManager.BuffType> BuffStacks;
}
