/*
 * Queues one special-buff application per target of its action through the base class helper and
 * applies each when the action's queue reaches it. Each application first passes an ApplyChance
 * roll. PowerFocus is handled on its own: a stronger or equal existing bonus is kept, and a weaker
 * one is replaced by a fresh buff carrying Variable. GetTooltip writes the matching text.
 */
using UnityEngine;

public class ActionSpecialBuff : ActionModifier
{
	public int StackCount = 1;
	public float ApplyChance = 1;
	public BuffManager.ESpecialBuff Buff;

	public float ApplyDelay;
	public float Variable;

	private void Start ()
	{
		// AddToQueue is the callback handed to the base helper with ApplyDelay and 0.1f.
		AddQueueEntryPerTarget(AddToQueue, ApplyDelay, 0.1f);
	}

	private void AddToQueue (Monster monster, float timer)
	{
		SpecialBuffQueueItem queueItem = new SpecialBuffQueueItem();
		queueItem.target = monster;
		action.AddToActionQueue(queueItem, timer);
	}

	protected class SpecialBuffQueueItem : ActionQueueItem
	{
		public Monster target;
		public float timer;

		public override void Execute (BaseAction action)
		{
			action.GetComponent<ActionSpecialBuff>().ApplyBuff(target);
		}
	}

	private void ApplyBuff (Monster monster)
	{
		// Random.Range for floats can return 1, but 1 > 1 is false, so ApplyChance 1 always
		// applies. At 0.3, rolls above 0.3 skip, about 70% of the time.
		if (Random.Range(0f, 1f) > ApplyChance)
		{
			return;
		}
		if (Buff == BuffManager.ESpecialBuff.PowerFocus)
		{
			SpecialBuff specialBuff = monster.BuffManager.GetSpecialBuff(BuffManager.ESpecialBuff.PowerFocus);
			// Example: an existing bonus of 0.5 against Variable 0.3 is kept; an existing 0.2 is
			// removed and replaced by 0.3.
			if (specialBuff != null && ((PowerFocusBuff)specialBuff).DamageBonus >= Variable)
			{
				return;
			}
			else
			{
				monster.BuffManager.RemoveSpecialBuff(BuffManager.ESpecialBuff.PowerFocus);
			}
			(monster.BuffManager.AddSpecialBuff(Buff, StackCount) as PowerFocusBuff).DamageBonus = Variable;
		}
		else
		{
			monster.BuffManager.AddSpecialBuff(Buff, StackCount);
		}
	}

	public string GetTooltip (BaseAction action)
	{
		string tooltip;
		// A throwaway buff instance is built only to read its display name.
		string name = BuffManager.CreateSpecialBuff(Buff).Name;
		if (action.TargetType == ETargetType.AllEnemies)
		{
			// Targets AllEnemies joins this text to the previous part with a comma; other target
			// types start a new line.
			tooltip = ", ";
		}
		else
		{
			tooltip = Utils.GetTooltipNewLine();
		}
		if (Buff == BuffManager.ESpecialBuff.PowerFocus)
		{
			tooltip += string.Format(Utils.LOCA("Increases the damage of the next attack by {0}", ELoca.UI), GameDefines.FormatTextAsInfo(Variable * 100 + "%"));
		}
		else if (ApplyChance < 1)
		{
			tooltip += string.Format(Utils.LOCA("{0} chance to apply a stack of {1}", ELoca.UI), GameDefines.FormatTextAsInfo(ApplyChance * 100 + "%"), name);
		}
		else
		{
			if (StackCount > 1)
			{
				tooltip += string.Format(Utils.LOCA("applies {0} stacks of {1}", ELoca.UI), StackCount, name);
			}
			else
			{
				tooltip += string.Format(Utils.LOCA("applies a stack of {0}", ELoca.UI), name);
			}
		}
		tooltip += ".";
		return tooltip;
	}
}
