/*
 * At combat start, queues a StartDebuffUpkeepTrigger on one opposing monster that later applies
 * the configured debuff with the owner as applier. The target is chosen at random among opponents
 * whose pending triggers for this debuff, queued by any skill, remain below their max stack count,
 * so several such skills spread stacks instead of piling them on one opponent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PassiveStartCombatDebuff : PassiveSkill
{
	public BuffManager.DebuffType Debuff;

	protected List<BuffManager.DebuffType> overlayDebuffs = new List<BuffManager.DebuffType>();

	public override List<BuffManager.DebuffType> GetOverlayDebuffs()
	{
		if (this.overlayDebuffs.Count == 0)
		{
			this.overlayDebuffs.Add(this.Debuff);
		}
		return this.overlayDebuffs;
	}

	public override void OnCombatStart(Monster monster, bool isBackup)
	{
		List<Monster> oppositeMonsters = GameController.Instance.Combat.GetOppositeMonsters(monster);
		// Fallback target, kept when no opponent passes the stack check; this requires at least
		// one opponent.
		Monster debuffTarget = oppositeMonsters[UnityEngine.Random.Range(0, oppositeMonsters.Count)];
		float highestRoll = -1f;
		foreach (Monster current in oppositeMonsters)
		{
			int pendingStacks = 0;
			// Counts triggers already queued in the UpkeepManager for this opponent and debuff.
			foreach (AbstractUpkeepTrigger upkeepTrigger in CombatController.Instance.UpkeepManager.UpkeepTriggers)
			{
				StartDebuffUpkeepTrigger startDebuffUpkeepTrigger = upkeepTrigger as StartDebuffUpkeepTrigger;
				if (startDebuffUpkeepTrigger != null && startDebuffUpkeepTrigger.Monster == current && startDebuffUpkeepTrigger.Debuff == this.Debuff)
				{
					pendingStacks++;
				}
			}
			// Example: with a max stack count of 3 and two pending triggers, the opponent is still
			// eligible; with three it is not.
			if (pendingStacks < current.BuffManager.GetDebuffMaxStackCount(this.Debuff, monster))
			{
				float roll = UnityEngine.Random.Range(0f, 1f);
				if (roll > highestRoll)
				{
					debuffTarget = current;
					highestRoll = roll;
				}
			}
		}
		debuffTarget.AddUpkeepTrigger(new StartDebuffUpkeepTrigger(this.Debuff, monster), 0.5f);
	}
}

public class StartDebuffUpkeepTrigger : AbstractUpkeepTrigger
{
	private Monster applier;

	/// <summary>
	/// Public so other instances can read it while counting pending triggers.
	/// </summary>
	public BuffManager.DebuffType Debuff
	{
		get;
		protected set;
	}

	public StartDebuffUpkeepTrigger(BuffManager.DebuffType debuff, Monster applier)
	{
		this.Debuff = debuff;
		this.applier = applier;
	}

	public override void Execute()
	{
		this.Monster.BuffManager.AddDebuff(this.applier, this.Debuff, null, false);
	}
}
