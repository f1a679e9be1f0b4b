/*
 * After each heal, gives the healed target the Sidekick buff with probability Chance, and lists
 * Sidekick as its overlay buff.
 */
using System.Collections.Generic;
using UnityEngine;

public class PassiveAssistance : PassiveSkill
{
	public float Chance = 0.1f;

	protected List<BuffManager.BuffType> overlayBuffs = new List<BuffManager.BuffType>();
	public override List<BuffManager.BuffType> GetOverlayBuffs()
	{
		// The list is filled on first request, and the same instance is returned afterwards.
		if (overlayBuffs.Count == 0)
		{
			overlayBuffs.Add(BuffManager.BuffType.Sidekick);
		}

		return overlayBuffs;
	}

	public override void OnHealTarget(Monster caster, Monster target, float healAmount, bool isCritical)
	{
		if (Random.Range(0f, 1f) < Chance)
		{
			target.BuffManager.AddBuff(new BuffSourceChain(this, caster), BuffManager.BuffType.Sidekick);
		}
	}
}
