/*
 * Equipment that grants random buffs at one of two moments, chosen by AddType. At combat start it
 * queues BuffCount upkeep triggers, each adding a random buff 0.4 apart. On non-damaging actions
 * the buff, heal and shield hooks each append one random-buff step after the action's last queued
 * step and lengthen the action. The heal hook skips actions that also carry ActionBuff, and the
 * shield hook skips those carrying ActionBuff or ActionHeal, so an action with several of these
 * components gets its extra buff from one hook.
 */
using System;
using UnityEngine;
public class EquipmentAddBuff : Equipment
{
	public override void OnCombatStart(Monster monster)
	{
		if (this.AddType == EquipmentAddBuff.AddBuffType.OnCombatStart)
		{
			// Each iteration registers a separate trigger, so BuffCount 3 yields three random
			// buffs.
			for (int i = 0; i < this.BuffCount; i++)
			{
				monster.AddUpkeepTrigger(new UpkeepTrigger.UpkeepTriggerFunction(monster.BuffManager.AddRandomPandoraBuff), 0.4f);
			}
		}
	}

	private Monster GetBuffTarget(BaseAction action)
	{
		// Single-ally and dead-ally actions buff their own target. All-allies actions pick a
		// random eligible living monster, and any other target type yields null, so no buff is
		// added.
		if (action.TargetType == ETargetType.SingleAlly || action.TargetType == ETargetType.DeadAlly)
		{
			return (Monster)action.Target;
		}
		if (action.TargetType == ETargetType.AllAllies)
		{
			Monster result = null;
			// Starting below the lowest possible roll ensures the first eligible monster is taken.
			// Keeping the highest roll gives each eligible monster an equal chance, and if none is
			// eligible the result is null.
			float highestRoll = -1f;
			foreach (Monster monster in ((MonsterList)action.Target).Monsters)
			{
				if (!monster.IsDead() && monster.BuffManager.CanApplyAnyBuff(action.Caster))
				{
					float roll = UnityEngine.Random.Range(0f, 1f);
					if (roll > highestRoll)
					{
						result = monster;
						highestRoll = roll;
					}
				}
			}
			return result;
		}
		return null;
	}

	public override void OnActionBuffStarted(ActionBuff action)
	{
		if (this.AddType != EquipmentAddBuff.AddBuffType.OnNonAttackAction)
		{
			return;
		}
		Monster buffTarget = this.GetBuffTarget(action.Action);
		if (buffTarget != null)
		{
			// The random buff is placed 0.4 after the last buff already queued, and the action's
			// duration grows by the same amount so it has time to play.
			action.AddToQueue(new BuffSourceChain(action.Action, action.Action.Caster), buffTarget, action.GetLastBuffQueueItem().time + 0.4f, BuffManager.BuffType.Random);
			action.Action.Duration += 0.4f;
		}
	}

	public override void OnActionHealStarted(ActionHeal action)
	{
		if (this.AddType != EquipmentAddBuff.AddBuffType.OnNonAttackAction)
		{
			return;
		}
		if (action.gameObject.scene.name == null)
		{
			return;
		}
		if (action.GetComponent<ActionBuff>() != null)
		{
			return;
		}
		Monster buffTarget = this.GetBuffTarget(action.Action);
		if (buffTarget != null)
		{
			EquipmentAddBuff.EquipmentBuffQueueItem queueItem = new EquipmentAddBuff.EquipmentBuffQueueItem
			{
				target = buffTarget
			};
			// Reads the last entry of ActionQueue, so the queue must hold at least one item. The
			// extra step runs 0.3 after it.
			action.Action.AddToActionQueue(queueItem, action.Action.ActionQueue[action.Action.ActionQueue.Count - 1].time + 0.3f);
			// Preview actions get the queued step but keep their duration.
			if (!action.IsPreview())
			{
				action.Action.Duration += 0.3f;
			}
		}
	}

	public override void OnActionShieldStarted(ActionShield action)
	{
		if (this.AddType != EquipmentAddBuff.AddBuffType.OnNonAttackAction)
		{
			return;
		}
		if (action.gameObject.scene.name == null)
		{
			return;
		}
		if (action.GetComponent<ActionBuff>() != null || action.GetComponent<ActionHeal>() != null)
		{
			return;
		}
		Monster buffTarget = this.GetBuffTarget(action.Action);
		if (buffTarget != null)
		{
			EquipmentAddBuff.EquipmentBuffQueueItem queueItem = new EquipmentAddBuff.EquipmentBuffQueueItem
			{
				target = buffTarget
			};
			action.Action.AddToActionQueue(queueItem, action.Action.ActionQueue[action.Action.ActionQueue.Count - 1].time + 0.3f);
			if (!action.IsPreview())
			{
				action.Action.Duration += 0.3f;
			}
		}
	}

	/// <summary>
	/// Counts current stacks of the type plus buff steps already queued for the same monster in
	/// this action. It is true only while that total is below the maximum: 1 existing plus 1 queued
	/// against a maximum of 2 gives false.
	/// </summary>
	protected bool CanApplyBuff(BuffManager.BuffType buffType, Monster monster, ActionBuff actionBuff)
	{
		int stackCount = monster.BuffManager.GetBuffStacks(buffType);
		for (int i = 0; i < actionBuff.Action.ActionQueue.Count; i++)
		{
			ActionBuff.BuffQueueItem buffQueueItem = actionBuff.Action.ActionQueue[i] as ActionBuff.BuffQueueItem;
			if (buffQueueItem != null && buffQueueItem.target == monster && buffQueueItem.buffType == buffType)
			{
				stackCount++;
			}
		}
		return stackCount < monster.BuffManager.GetBuffMaxStackCount(buffType, actionBuff.Action.Caster);
	}

	public override string GetTooltip(int variation)
	{
		string tooltip = base.GetTooltip(variation);
		// The base stats and the buff text are separated by " - " only when there are base stats.
		if (tooltip != string.Empty)
		{
			tooltip += " - ";
		}
		if (this.AddType == EquipmentAddBuff.AddBuffType.OnCombatStart)
		{
			if (this.BuffCount > 1)
			{
				tooltip += string.Format(Utils.LOCA("Receive {0} random buffs at the start of the combat. (The monster can still receive another instance of that buff normally)", ELoca.UI), GameDefines.FormatTextAsInfo(this.BuffCount.ToString(), false));
			}
			else
			{
				tooltip += Utils.LOCA("Receive a random buff at the start of the combat. (The monster can still receive another instance of that buff normally)", ELoca.UI);
			}
		}
		else if (this.AddType == EquipmentAddBuff.AddBuffType.OnNonAttackAction)
		{
			tooltip += Utils.LOCA("Non-damaging actions apply one random Buff.", ELoca.UI);
		}
		return tooltip;
	}

	public int BuffCount = 1;

	public EquipmentAddBuff.AddBuffType AddType;

	public enum AddBuffType
	{
		OnCombatStart,
		OnNonAttackAction
	}

	/// <summary>
	/// A queue step that, when executed, gives its target a random buff credited to the action's
	/// caster.
	/// </summary>
	public class EquipmentBuffQueueItem : ActionQueueItem
	{
		public override void Execute(BaseAction action)
		{
			this.target.BuffManager.AddRandomBuff(new BuffSourceChain(action.Caster));
		}

		public Monster target;
	}
}
