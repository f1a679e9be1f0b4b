/*
 * Runs queued upkeep triggers on a timeline. StartUpkeep resets the clock and empties the list,
 * and AddUpkeepTrigger places each trigger into a list kept sorted by Timer. Update advances the
 * clock and executes each due trigger in list order. triggerCounter marks how many triggers at the
 * front have already run; RemoveTriggersOfMonster leaves those alone, and
 * HasUnresolvedUpkeepTrigger reports whether any remain.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class UpkeepManager : MonoBehaviour
{
	protected float timer;

	/// <summary>
	/// Index of the next trigger to run; every trigger before it has already executed.
	/// </summary>
	protected int triggerCounter;

	public List<AbstractUpkeepTrigger> UpkeepTriggers { get; protected set; }

	private void Awake()
	{
		this.UpkeepTriggers = new List<AbstractUpkeepTrigger>();
	}

	public void StartUpkeep()
	{
		this.timer = 0f;
		this.triggerCounter = 0;
		this.UpkeepTriggers.Clear();
	}

	public void AddUpkeepTrigger(AbstractUpkeepTrigger newTrigger, Monster monster, float delay)
	{
		float triggerTime = 0f;
		triggerTime = delay;
		bool inserted = false;
		AbstractUpkeepTrigger lastTriggerForMonster = this.GetLastTriggerForMonster(monster);
		if (lastTriggerForMonster != null)
		{
			// Each monster's triggers form a chain: a new one starts delay after that monster's
			// latest one. The first one ignores delay and starts at Index * 0.2, so index 2 starts
			// at 0.4s and a delay of 0.5 puts the next at 0.9s.
			triggerTime = lastTriggerForMonster.Timer + delay;
		}
		else
		{
			triggerTime = (float)monster.Index * 0.2f;
		}
		newTrigger.Monster = monster;
		newTrigger.Timer = triggerTime;
		for (int i = 0; i < this.UpkeepTriggers.Count; i++)
		{
			// Inserting before the first strictly later trigger keeps triggers with equal times in
			// the order they were added.
			if (this.UpkeepTriggers[i].Timer > triggerTime)
			{
				this.UpkeepTriggers.Insert(i, newTrigger);
				inserted = true;
				break;
			}
		}
		if (!inserted)
		{
			this.UpkeepTriggers.Add(newTrigger);
		}
	}

	public bool HasUpkeepTrigger(Monster monster, UpkeepTrigger.UpkeepTriggerFunction triggerFunction)
	{
		for (int i = this.UpkeepTriggers.Count - 1; i >= 0; i--)
		{
			if (this.UpkeepTriggers[i].Monster == monster)
			{
				UpkeepTrigger upkeepTrigger = this.UpkeepTriggers[i] as UpkeepTrigger;
				if (upkeepTrigger != null && upkeepTrigger.Function == triggerFunction)
				{
					return true;
				}
			}
		}
		return false;
	}

	public AbstractUpkeepTrigger GetLastTriggerForMonster(Monster monster)
	{
		for (int i = this.UpkeepTriggers.Count - 1; i >= 0; i--)
		{
			if (this.UpkeepTriggers[i].Monster == monster)
			{
				return this.UpkeepTriggers[i];
			}
		}
		return null;
	}

	public AbstractUpkeepTrigger GetTriggerByType(Monster monster, Type type)
	{
		for (int i = this.UpkeepTriggers.Count - 1; i >= 0; i--)
		{
			if (this.UpkeepTriggers[i].Monster == monster && this.UpkeepTriggers[i].GetType() == type)
			{
				return this.UpkeepTriggers[i];
			}
		}
		return null;
	}

	public void RemoveTriggersOfMonster(Monster monster)
	{
		for (int i = this.UpkeepTriggers.Count - 1; i >= 0; i--)
		{
			// Stops at triggerCounter, so triggers that already ran and the next pending one are
			// kept.
			if (i == this.triggerCounter)
			{
				break;
			}
			if (this.UpkeepTriggers[i].Monster == monster)
			{
				this.UpkeepTriggers.RemoveAt(i);
			}
		}
	}

	public bool HasUnresolvedUpkeepTrigger()
	{
		return this.triggerCounter < this.UpkeepTriggers.Count;
	}

	private void Update()
	{
		this.timer += Time.deltaTime;
		// Loops so that every trigger whose time has passed runs in the same frame, in list order.
		while (this.triggerCounter < this.UpkeepTriggers.Count && this.timer >= this.UpkeepTriggers[this.triggerCounter].Timer)
		{
			this.UpkeepTriggers[this.triggerCounter].Execute();
			this.triggerCounter++;
		}
	}
}
