/*
 * During each upkeep of the owner, picks one random living ally (the owner included) that can take
 * BuffType and queues a BuffUpkeepTrigger on it. When executed, the trigger adds the buff with a
 * source chain of this skill and the owner, so buff reactions can trace where it came from.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PassiveStartTurnBuff : PassiveSkill
{
	public BuffManager.BuffType BuffType;

	protected List<BuffManager.BuffType> overlayBuffs = new List<BuffManager.BuffType>();

	/// <summary>
	/// The overlay list is filled once, on first call, and reused afterwards.
	/// </summary>
	public override List<BuffManager.BuffType> GetOverlayBuffs()
	{
		if (this.overlayBuffs.Count == 0)
		{
			this.overlayBuffs.Add(this.BuffType);
		}
		return this.overlayBuffs;
	}

	public override void OnMonsterUpkeep(Monster monster)
	{
		Monster buffTarget = null;
		float highestRoll = -1f;
		List<Monster> alliedMonsters = GameController.Instance.Combat.GetAlliedMonsters(monster);
		using (List<Monster>.Enumerator enumerator = alliedMonsters.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Monster current = enumerator.Current;
				// No self check, so the owner can be picked too.
				if (!current.IsDead() && current.BuffManager.CanApplyBuff(this.BuffType, monster))
				{
					float roll = UnityEngine.Random.Range(0f, 1f);
					if (roll > highestRoll)
					{
						buffTarget = current;
						highestRoll = roll;
					}
				}
			}
		}
		if (buffTarget != null)
		{
			// If no ally can take the buff, nothing is queued.
			buffTarget.AddUpkeepTrigger(new BuffUpkeepTrigger(monster, buffTarget, this), 0.5f);
		}
	}
}

public class BuffUpkeepTrigger : AbstractUpkeepTrigger
{
	private PassiveStartTurnBuff skill;

	private Monster initiator;

	private Monster target;

	public BuffUpkeepTrigger(Monster initiator, Monster target, PassiveStartTurnBuff skill)
	{
		this.initiator = initiator;
		this.skill = skill;
		this.target = target;
	}

	public override void Execute()
	{
		this.target.BuffManager.AddBuff(new BuffSourceChain(this.skill, this.initiator), this.skill.BuffType, false);
	}
}
