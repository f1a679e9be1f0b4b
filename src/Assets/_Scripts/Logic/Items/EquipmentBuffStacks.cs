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
		string text = base.GetTooltip(variation);
		if (text != string.Empty)
		{
			text += " - ";
		}
		string text2 = string.Empty;
		using (List<BuffManager.BuffType>.Enumerator enumerator = this.BuffStacks.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				BuffManager.BuffType buffType = enumerator.Current;
				if (text2 != string.Empty)
				{
					text2 = text2 + GameDefines.GetSpaceChar() + "+" + GameDefines.GetSpaceChar();
				}
				text2 += GameDefines.FormatTextAsInfo(BuffManager.GetBuffName(buffType), false);
			}
		}
		text += string.Format(Utils.LOCA("Allows this monster to receive an additional stack of {0} (Additional stacks are only half as strong)", ELoca.UI), text2);
		return text;
	}

	public int StackIncrease = 1;

	public List<BuffManager.BuffType> BuffStacks;
}
