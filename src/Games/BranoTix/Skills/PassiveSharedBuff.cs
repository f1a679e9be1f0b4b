using System;
using System.Collections.Generic;
using UnityEngine;

public class PassiveSharedBuff : PassiveSkill
{
	public BuffManager.BuffType BuffType;

	public override void OnReceiveBuff(Monster target, BuffManager.BuffType buffType, BuffSourceChain source)
	{
		if (source.HasSkill(this) || buffType != this.BuffType)
		{
			return;
		}
		Monster monster = null;
		float num = -1f;
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(target);
		using (List<Monster>.Enumerator enumerator = alliedMonsters.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Monster current = enumerator.Current;
				if (!(current == target) && !current.IsDead() && current.BuffManager.CanApplyBuff(this.BuffType, target))
				{
					float num2 = UnityEngine.Random.Range(0f, 1f);
					if (num2 > num)
					{
						num = num2;
						monster = current;
					}
				}
			}
		}
		if (monster != null)
		{
			this.AddBuff(source.Add(this, target), monster, this.BuffType);
		}
	}
}
