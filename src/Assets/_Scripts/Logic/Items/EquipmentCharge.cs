/*
 * Equipment that grants Charge stacks. With the TurnStart type, every turn start adds ChargesCount
 * stacks of the Charge special buff to the wearer. The tooltip uses the singular wording only when
 * ChargesCount is exactly 1.
 */
using UnityEngine;
public class EquipmentCharge : Equipment
{
	public override void OnTurnStart(Monster monster)
	{
		if (this.ChargeType == EquipmentCharge.EChargeType.TurnStart)
		{
			monster.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Charge, this.ChargesCount, true);
		}
	}

	public override string GetTooltip(int variation)
	{
		string text = base.GetTooltip(variation);
		if (text != string.Empty)
		{
			text += "\n";
		}
		EquipmentCharge.EChargeType chargeType = this.ChargeType;
		if (chargeType == EquipmentCharge.EChargeType.TurnStart)
		{
			if (this.ChargesCount == 1)
			{
                text += string.Format(Utils.LOCA("Gain {0} stack at the start of every turn.", ELoca.UI), GameDefines.FormatTextAsInfo(this.ChargesCount + GameDefines.GetSpaceChar() + Utils.LOCA("Charge", ELoca.UI), false));
			}
			else
			{
                text += string.Format(Utils.LOCA("Gain {0} stacks at the start of every turn.", ELoca.UI), GameDefines.FormatTextAsInfo(this.ChargesCount + GameDefines.GetSpaceChar() + Utils.LOCA("Charge", ELoca.UI), false));
			}
		}
		return text;
	}

	public int ChargesCount;

	public EquipmentCharge.EChargeType ChargeType;

	public enum EChargeType
	{
		TurnStart
	}
}
