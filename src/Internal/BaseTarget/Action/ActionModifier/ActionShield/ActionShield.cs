/*
 * Grants shields when its combat action starts. At Start it computes one base value from the
 * caster's stats and queues one shield item per timing and recipient on the owning BaseAction.
 * Recipients are the caster, the single target, or each living monster of a target list. Each item
 * fires later from the action's Update, lets the caster's skills modify the amount and then
 * applies it rounded. GetTooltip builds the matching description for the skill UI.
 */
using UnityEngine;
using System.Collections.Generic;
public class ActionShield : ActionModifier
{
	public float ShieldAmount;
	/// <summary>
	/// Defaults to 1, so a shield scales fully with the caster's defense unless set otherwise.
	/// </summary>
	public float ScaleDefense = 1;
	public float ScaleMagic;
	public float ScaleAttack;
	public float ScaleMana;
	public float ScaleTargetHealth;
	/// <summary>
	/// Each entry is the action time of one shield wave; the count also shows up as "N x" in the
	/// tooltip.
	/// </summary>
	public List<float> ShieldTimings;
	public bool ShieldCaster;
	private float timer;

	/// <summary>
	/// Counts shield applications actually executed, not points of shield.
	/// </summary>
	public int CurrentShield
	{
		get;
		protected set;
	}

	private void Start ()
	{
		// A pure shield action sets the combo meter's type; an action that also damages or heals
		// leaves it to those modifiers.
		if (GetComponent<ActionDamage>() == null && GetComponent<ActionHeal>() == null)
		{
			CombatController.Instance.ComboMeter.ComboType = ComboMessage.ComboType.Shield;
		}
		// The base is taken from the caster once, at Start; stat changes before the items fire do
		// not alter it.
		float shieldBase = CalculateBaseShieldValue(action.Caster);
		for (int i = 0; i < ShieldTimings.Count; i++)
		{
			if (ShieldCaster)
			{
				AddShieldToQueue(action.Caster, shieldBase + ScaleTargetHealth * action.Caster.MaxHealth, ShieldTimings[i]);
			}
			else if (action.Target is Monster)
			{
				AddShieldToQueue((Monster)action.Target, shieldBase + ScaleTargetHealth * ((Monster)action.Target).MaxHealth, ShieldTimings[i]);
			}
			else
			{
				MonsterList alliedMonsters = (MonsterList)action.Target;
				for (int j = 0; j < alliedMonsters.Monsters.Count; j++)
				{
					Monster monster = alliedMonsters.Monsters[j];
					if (monster.IsDead())
					{
						continue;
					}
					else
					{
						// Each list member is delayed by 0.2 s per list index, and dead members
						// still take up an index. Example: timing 0.5 with the second of three
						// allies dead gives shields at 0.5 and 0.9.
						AddShieldToQueue(monster, shieldBase + ScaleTargetHealth * monster.MaxHealth, ShieldTimings[i] + j * 0.2f);
					}
				}
			}
		}
		// These hooks run after every item is queued but before any has fired.
		action.Caster.SkillManager.OnActionShieldStarted(this);
		action.Caster.Equipment.OnActionShieldStarted(this);
		action.Caster.SkillManager.PostActionShieldStarted(this);
	}

	public void AddShieldToQueue(Monster target, float shieldAmount, float shieldTime)
	{
		ShieldQueueItem queueItem = new ShieldQueueItem();
		queueItem.target = target;
		queueItem.shieldAmount = shieldAmount;
		action.AddToActionQueue(queueItem, shieldTime);
	}

	protected float CalculateBaseShieldValue(Monster initiator)
	{
		// Example: ShieldAmount 10, ScaleDefense 1, defense 20 and no other scaling give 30.
		return ShieldAmount + ScaleDefense * initiator.CurrentStats.defense + ScaleMagic * initiator.CurrentStats.magic + ScaleAttack * initiator.CurrentStats.attack + ScaleMana * initiator.MaxMana;
	}

	private void ShieldMonster(Monster monster, float shieldAmount)
	{
		if (monster.IsKeeperMonster)
		{
			GameController.Instance.Combat.ComboMeter.TriggerHit();
		}
		// Passed by ref, so caster skills may raise or lower this one shield before it is rounded.
		Action.Caster.SkillManager.OnActionShieldTarget(this, monster, ref shieldAmount);
		CurrentShield++;
		monster.AddShield(Action.Caster, Mathf.RoundToInt(shieldAmount), true);
	}

	public class ShieldQueueItem : ActionQueueItem
	{
		public Monster target;
		public float shieldAmount;

		public override void Execute (BaseAction action)
		{
			// Needs the ActionShield on the same GameObject as the BaseAction that runs the queue.
			action.GetComponent<ActionShield>().ShieldMonster(target, shieldAmount);
		}
	}

	public string GetTooltip(BaseAction action)
	{
		string resultString = string.Empty;
		string weightingString = string.Empty;

		// Health-scaled shields return this single line and skip every other term.
		if (ScaleTargetHealth > 0)
		{
			return string.Format(Utils.LOCA("Shield target for {0} of target's Max Health", ELoca.UI), GameDefines.FormatTextAsInfo((ScaleTargetHealth * 100).ToString() + "%"));
		}

		// Adds a line break so this text follows the damage or heal text in BaseAction's combined
		// tooltip.
		if (action.GetComponent<ActionDamage>() != null || action.GetComponent<ActionHeal>() != null)
		{
			resultString += Utils.GetTooltipNewLine();
		}
		// Example: two timings, ShieldAmount 10 and ScaleDefense 0.5 read "2 x (10 + 50%
		// Defense)".
		weightingString += ShieldTimings.Count + " x (";
		if (ShieldAmount > 0)
		{
			weightingString += GameDefines.FormatTextAsInfo(ShieldAmount.ToString());
			if (ScaleDefense > 0)
			{
				weightingString += " + " + GameDefines.FormatTextAsInfo((ScaleDefense * 100).ToString() + "%") + GameDefines.GetSpaceChar() + Utils.LOCA("Defense", ELoca.UI);
			}
			if (ScaleMagic > 0)
			{
				weightingString += " + " + GameDefines.FormatTextAsInfo((ScaleMagic * 100).ToString() + "%") + GameDefines.GetSpaceChar() + Utils.LOCA("Magic", ELoca.UI);
			}
			if (ScaleAttack > 0)
			{
				weightingString += " + " + GameDefines.FormatTextAsInfo((ScaleAttack * 100).ToString() + "%") + GameDefines.GetSpaceChar() + Utils.LOCA("Attack", ELoca.UI);
			}
			weightingString += ")";
		}
		else if (ScaleDefense > 0)
		{
			weightingString += GameDefines.FormatTextAsInfo((ScaleDefense * 100).ToString() + "%") + GameDefines.GetSpaceChar() + Utils.LOCA("Defense", ELoca.UI) + ")";
		}
		else if (ScaleMana > 0)
		{
			weightingString += GameDefines.FormatTextAsInfo((ScaleMana * 100).ToString() + "%") + GameDefines.GetSpaceChar() + Utils.LOCA("Max Mana", ELoca.UI) + ")";
		}
		if (ShieldCaster)
		{
			resultString += string.Format(Utils.LOCA("Shield self for {0}", ELoca.UI), weightingString);
		}
		else if (action.TargetType == ETargetType.SingleAlly)
		{
			resultString += string.Format(Utils.LOCA("Shield target for {0}", ELoca.UI), weightingString);
		}
		else
		{
			resultString += string.Format(Utils.LOCA("Shield all for {0}", ELoca.UI), weightingString);
		}
		return resultString;
	}
}
