/*
 * When an ally applies the configured debuff to an opponent, may apply SpreadDebuff either to that
 * same target or to one random other living monster on the target's side. The chance scales with
 * the chosen monster's DebuffProbability and the triggering intensity. The overlay list is filled
 * on first call with Debuff and, if different, SpreadDebuff.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PassiveSpreadDebuff : PassiveSkill
{
	public float Chance = 0.4f;

	public BuffManager.DebuffType Debuff;

	public BuffManager.DebuffType SpreadDebuff;

	public bool OnSameEnemy;

	protected List<BuffManager.DebuffType> overlayDebuffs = new List<BuffManager.DebuffType>();

	public override List<BuffManager.DebuffType> GetOverlayDebuffs()
	{
		if (this.overlayDebuffs.Count == 0)
		{
			this.overlayDebuffs.Add(this.Debuff);
			if (this.SpreadDebuff != this.Debuff)
			{
				this.overlayDebuffs.Add(this.SpreadDebuff);
			}
		}
		return this.overlayDebuffs;
	}

	public override void OnAllyApplyDebuffToEnemy(Monster applier, BaseAction action, Monster target, BuffManager.DebuffType debuffType, float intensity)
	{
		// A null action is allowed through; only actions identified as previews are skipped.
		if (action != null && base.IsPreview(action))
		{
			return;
		}
		if (debuffType != this.Debuff)
		{
			return;
		}
		// Debuffs applied within one side are ignored.
		if (applier.BelongsToPlayer == target.BelongsToPlayer)
		{
			return;
		}
		Monster monster = null;
		float highestRoll = -1f;
		if (this.OnSameEnemy)
		{
			monster = target;
		}
		else
		{
			List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(target);
			using (List<Monster>.Enumerator enumerator = alliedMonsters.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Monster current = enumerator.Current;
					// Eligibility is checked for the triggering debuff type, not for SpreadDebuff.
					if (!(current == target) && !current.IsDead() && current.BuffManager.CanApplyDebuff(debuffType, applier))
					{
						float roll = UnityEngine.Random.Range(0f, 1f);
						if (roll > highestRoll)
						{
							monster = current;
							highestRoll = roll;
						}
					}
				}
			}
		}
		// Example: 0.4 chance * DebuffProbability 1 * intensity 0.5 gives 20%; with no eligible
		// monster nothing is applied.
		if (monster != null && UnityEngine.Random.Range(0f, 1f) < this.Chance * monster.CurrentStats.DebuffProbability * intensity)
		{
			monster.BuffManager.AddDebuff(applier, this.SpreadDebuff, action, true);
		}
	}
}
