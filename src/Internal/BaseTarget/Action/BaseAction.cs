/*
 * Base class of a combat action. StartAction records the caster and target; modifier components on
 * the same GameObject then queue time-stamped items. Update advances Timer, fires due items in
 * time order and, once Duration is reached, runs death checks, notifies the caster's state manager
 * and destroys the action. A ParentAction chain lets unnamed upgraded actions reuse the name and
 * icon of the action above and gives their level. Tooltips combine the texts of the attached
 * modifiers unless a fixed Tooltip is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseAction : BaseSkill
{
	public int Mana;
	public int Tier = 1;
	public ETargetType TargetType;
	public string Tooltip = string.Empty;
	public float Duration;
	public bool IsDefaultAction;
	public BaseAction ParentAction;
	public bool SpecialAttackAnimation = false;

	private bool checkedDeath;

	public ITargetable Target
	{
		get;
		set;
	}

	public Monster Caster
	{
		get;
		set;
	}

	public float Timer
	{
		get;
		protected set;
	}

	/// <summary>
	/// Index of the next queue item to fire; every item before it has already run.
	/// </summary>
	public int ActionQueueCounter
	{
		get;
		set;
	}

	protected List<ActionQueueItem> actionQueue = new List<ActionQueueItem>();
	public List<ActionQueueItem> ActionQueue
	{
		get
		{
			return actionQueue;
		}
	}

	/// <summary>
	/// Keeps the queue sorted by time, and an item with a time equal to an existing one goes after
	/// it. Update reads by index, so this order decides firing order. Example: times 0.2 and 0.5
	/// with 0.3 added give 0.2, 0.3, 0.5.
	/// </summary>
	public void AddToActionQueue(ActionQueueItem queueItem, float time)
	{
		queueItem.time = time;
		for (int i = 0; i < ActionQueue.Count; i++)
		{
			if (ActionQueue[i].time > time)
			{
				ActionQueue.Insert(i, queueItem);
				return;
			}
		}
		ActionQueue.Add(queueItem);
	}

	public void AddToActionQueue(DelegateQueueItem.TriggerQueueItem triggerQueueDelegate, Monster target, float time)
	{
		DelegateQueueItem queueItem = new DelegateQueueItem();
		queueItem.TriggerQueueItemDelegate = triggerQueueDelegate;
		queueItem.Target = target;
		AddToActionQueue(queueItem, time);
	}

	/// <summary>
	/// Recurses up both parent chains; true when any ancestor-or-self of one action is an
	/// ancestor-or-self of the other. Two siblings with the same parent therefore match.
	/// </summary>
	public bool IsSameActionLine(BaseAction otherAction)
	{
		if (otherAction == this)
		{
			return true;
		}
		if (ParentAction != null && ParentAction.IsSameActionLine(otherAction))
		{
			return true;
		}
		if (otherAction.ParentAction != null && IsSameActionLine(otherAction.ParentAction))
		{
			return true;
		}
		return false;
	}

	public bool CanUseAction(Monster monster)
	{
		// A shield burst with nothing to burst, or a revive once the Infinity Arena revive limit
		// is reached, is blocked before mana is checked.
		if (GetComponent<ActionShieldBurst>() != null && monster.Shield == 0)
		{
			return false;
		}
		if (GetComponent<ActionRevive>() != null && CombatController.Instance.CurrentEncounter.IsInfinityArena && CombatController.Instance.InfinityArenaNPC.ReviveItemsUsed >= CombatController.Instance.InfinityArenaNPC.MaxReviveItems)
		{
			return false;
		}
		return GetManaCost(monster) <= monster.CurrentMana;
	}

	public override string GetName ()
	{
		if (Name == string.Empty && ParentAction != null)
		{
			return ParentAction.GetName();
		}
		else
		{
			return base.GetName();
		}

	}

	public override string GetFullName ()
	{
		if (Name == string.Empty && ParentAction != null)
		{
			// Example: a named A, unnamed B under A and unnamed C under B; C shows as "A Lvl 3".
			return GetName() + " Lvl " + GetActionLevel();
		}
		else
		{
			return GetName();
		}

	}

	public override string GetIcon ()
	{
		if (ParentAction != null && Icon == string.Empty)
		{
			return ParentAction.GetIcon();
		}
		return Icon;
	}

	public int GetActionLevel()
	{
		if (ParentAction != null && Name == string.Empty)
		{
			// Each unnamed step below a named action adds one level; a named action is level 1
			// even with a parent.
			return ParentAction.GetActionLevel() + 1;
		}
		return 1;
	}

	public override string GetIconInfo ()
	{
		if (IsDefaultAction)
		{
			return string.Empty;
		}
		return GetActionLevel().ToString();
	}

	/// <summary>
	/// Walks toward the root until an affordable action is found; the root is returned even when
	/// the monster cannot afford it.
	/// </summary>
	public BaseAction GetCastableAction (Monster monster)
	{
		if ( monster.CurrentMana >= GetManaCost(monster) )
		{
			return this;
		}
		else if (ParentAction == null)
		{
			return this;
		}
		else
		{
			return ParentAction.GetCastableAction (monster);
		}
	}

	public int GetManaCost (Monster monster)
	{
		// Unity's bool conversion also treats a destroyed monster as absent, which returns the raw
		// Mana.
		if (monster)
		{
			
			// Multipliers are added before scaling, and the cost is clamped at 0. Example: Mana 20
			// with buff multiplier 1 and skill modifier -0.25 costs 15.
			return Mathf.RoundToInt(Mathf.Max(0, Mana * (monster.BuffManager.GetManaMultiplier() + monster.SkillManager.GetManaModifier(this))));
		}
		return Mana;
	}

	public virtual void StartAction(Monster Caster, ITargetable target)
	{
		Target = target;
		this.Caster = Caster;
	}

	public virtual void Update()
	{
		Timer += Time.deltaTime;
		// Strict comparison: an item at time 0 fires on the first frame with positive deltaTime.
		// Several due items can fire in one frame.
		while (ActionQueueCounter < ActionQueue.Count && Timer > ActionQueue[ActionQueueCounter].time)
		{
			ActionQueue[ActionQueueCounter].Execute(this);
			ActionQueueCounter++;
		}
		if (Timer >= Duration)
		{
			FinishAction();
		}
	}

	protected void FinishAction ()
	{
		// checkedDeath keeps the death pass and AfterBeingAttacked hooks to a single run.
		if (!checkedDeath)
		{
			foreach (Monster target in CombatController.Instance.GetOppositeMonsters(Caster))
			{
				target.CheckDeath();
				if (GetComponent<ActionDamage>() != null)
				{
					// Hit reactions go to every opposing monster for list targets, and only to the
					// matched monster for a single target.
					if (Target is MonsterList || (Monster)Target == target)
					{
						target.SkillManager.AfterBeingAttacked(Caster);
					}
				}   
			}
			// The caster is checked after its enemies.
			Caster.CheckDeath();
			checkedDeath = true;
		}
		if (Timer >= Duration)
		{
			Caster.StateManager.ActionFinished();
			Destroy (gameObject);
		}
	}

	public override string GetInfoText ()
	{
		int manaCost = GetManaCost(GameController.Instance.Combat.CurrentMonster);
		if (manaCost == 0)
		{
			return "-";
		}

		return manaCost.ToString();
	}

	public override string GetTooltip(Monster monster)
	{
		// An authored Tooltip replaces the whole generated text.
		if (Tooltip != string.Empty)
		{
			return GameDefines.ReplaceTextHighlights(Utils.LocalizeString(Tooltip, true));
		}

		string tooltip = "";
		// The order of these appends is the order of the text; ActionShield relies on following
		// damage or heal text.
		ActionRedirect actionRedirect = GetComponent<ActionRedirect>();
		if (actionRedirect != null)
		{
			tooltip += actionRedirect.GetTooltip(this);
		}

		ActionDamage actionDamage = GetComponent<ActionDamage>();
		if (actionDamage != null)
		{
			tooltip += actionDamage.GetTooltip(this, monster);
		}

		ActionRevive actionRevive = GetComponent<ActionRevive>();
		if (actionRevive != null)
		{
			tooltip += actionRevive.GetTooltip(this);
		}

		ActionHeal actionHeal = GetComponent<ActionHeal>();
		if (actionHeal != null)
		{
			tooltip += actionHeal.GetTooltip(this);
		}

		ActionShield actionShield = GetComponent<ActionShield>();
		if (actionShield != null)
		{
			tooltip += actionShield.GetTooltip(this);
		}

		ActionBuff actionBuff = GetComponent<ActionBuff>();
		if (actionBuff != null)
		{
			tooltip += actionBuff.GetTooltip(this);
		}

		ActionDebuff actionDebuff = GetComponent<ActionDebuff>();
		if (actionDebuff != null)
		{
			tooltip += actionDebuff.GetTooltip(this);
		}

		ActionDebuffOnHit actionDebuffOnHit = GetComponent<ActionDebuffOnHit>();
		if (actionDebuffOnHit != null)
		{
			tooltip += actionDebuffOnHit.GetTooltip(this);
		}

		ActionRemoveDebuff actionRemoveDebuff = GetComponent<ActionRemoveDebuff>();
		if (actionRemoveDebuff != null)
		{
			tooltip += actionRemoveDebuff.GetTooltip(this);
		}

		ActionRemoveBuff actionRemoveBuff = GetComponent<ActionRemoveBuff>();
		if (actionRemoveBuff != null)
		{
			tooltip += actionRemoveBuff.GetTooltip(this);
		}

		ActionSpecialBuff actionSpecialBuff = GetComponent<ActionSpecialBuff>();
		if (actionSpecialBuff != null)
		{
			tooltip += actionSpecialBuff.GetTooltip(this);
		}

		ActionConditionalDamage actionConditional = GetComponent<ActionConditionalDamage>();
		if (actionConditional != null)
		{
			tooltip += actionConditional.GetTooltip();
		}

		return tooltip;
	}
}
