/*
 * When the owner receives the configured buff type, gives the same buff to one other living ally,
 * chosen at random among those that can take it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PassiveSharedBuff : PassiveSkill
{
	public BuffManager.BuffType BuffType;

	public override void OnReceiveBuff(Monster target, BuffManager.BuffType buffType, BuffSourceChain source)
	{
		// The shared copy's source chain contains this skill, so receiving that copy does not
		// share it again and start a chain.
		if (source.HasSkill(this) || buffType != this.BuffType)
		{
			return;
		}
		Monster sharedBuffTarget = null;
		float highestRoll = -1f;
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(target);
		using (List<Monster>.Enumerator enumerator = alliedMonsters.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Monster current = enumerator.Current;
				if (!(current == target) && !current.IsDead() && current.BuffManager.CanApplyBuff(this.BuffType, target))
				{
					// Keeping the highest of independent rolls picks a random eligible ally;
					// starting at -1 ensures the first eligible ally is always taken.
					float roll = UnityEngine.Random.Range(0f, 1f);
					if (roll > highestRoll)
					{
						highestRoll = roll;
						sharedBuffTarget = current;
					}
				}
			}
		}
		if (sharedBuffTarget != null)
		{
			this.AddBuff(source.Add(this, target), sharedBuffTarget, this.BuffType);
		}
	}
}
