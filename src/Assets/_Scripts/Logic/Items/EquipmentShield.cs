/*
 * Equipment that shields its wearer at one of three triggers: receiving a buff, combat start, or
 * each turn start. ShieldType chooses the trigger. The amount is the same in all three:
 * ShieldAmount plus MaxMana × ManaScaling, rounded.
 */
using UnityEngine;
public class EquipmentShield : Equipment
{
	public override void OnCombatStart(Monster monster)
	{
		if (this.ShieldType == EquipmentShield.EShieldType.OnStartCombat)
		{
			monster.AddShield(monster, this.GetShieldAmount(monster), true);
		}
	}

	public override void OnTurnStart(Monster monster)
	{
		if (this.ShieldType == EquipmentShield.EShieldType.OnTurnStart)
		{
			monster.AddShield(monster, this.GetShieldAmount(monster), true);
		}
	}

	public override void OnReceiveBuff(Monster monster)
	{
		if (this.ShieldType == EquipmentShield.EShieldType.OnReceivingBuff)
		{
			monster.AddShield(monster, this.GetShieldAmount(monster), true);
		}
	}

	protected int GetShieldAmount(Monster monster)
	{
		// Example: ShieldAmount 10 and ManaScaling 0.25 with 120 max mana give 10 + 30 = 40.
		return this.ShieldAmount + Mathf.RoundToInt((float)monster.MaxMana * this.ManaScaling);
	}

	public override string GetTooltip(int variation)
	{
		string text = base.GetTooltip(variation);
		if (text != string.Empty)
		{
			text += "\n";
		}
		switch (this.ShieldType)
		{
		case EquipmentShield.EShieldType.OnReceivingBuff:
			// The buff and combat-start texts show only ShieldAmount, and the turn-start text
			// shows only ManaScaling.
			text += string.Format(Utils.LOCA("Shield self for {0} when receiving a buff", ELoca.UI), GameDefines.FormatTextAsInfo(this.ShieldAmount.ToString(), false));
			break;
		case EquipmentShield.EShieldType.OnStartCombat:
			text += string.Format(Utils.LOCA("Shield self for {0} at the start of combat", ELoca.UI), GameDefines.FormatTextAsInfo(this.ShieldAmount.ToString(), false));
			break;
		case EquipmentShield.EShieldType.OnTurnStart:
			text += string.Format(Utils.LOCA("Shield self for {0} of Max Mana at the start of every turn", ELoca.UI), GameDefines.FormatTextAsInfo(this.ManaScaling * 100f + "%", false));
			break;
		}
		return text;
	}

	public int ShieldAmount;

	public float ManaScaling;

	public EquipmentShield.EShieldType ShieldType;

	public enum EShieldType
	{
		OnReceivingBuff,
		OnStartCombat,
		OnTurnStart
	}
}
