/*
 * When burn or poison damage triggers on an enemy, may give that enemy one stack of Wound; both
 * hooks share TriggerEffect.
 */
using System;
using UnityEngine;

public class PassiveSevereUpkeep : PassiveSkill
{
	public float TriggerChance = 0.5f;

	public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
	{
		return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Wound);
	}

	public override void OnTriggerBurnDamage(Monster monster, Monster enemy, int damage, float intensity)
	{
		this.TriggerEffect(enemy, intensity);
	}

	public override void OnTriggerPoisonDamage(Monster monster, Monster enemy, int damage, float intensity)
	{
		this.TriggerEffect(enemy, intensity);
	}

	private void TriggerEffect(Monster enemy, float intensity)
	{
		// The chance is TriggerChance divided by intensity, e.g. 0.5 / 2 = 25%; an intensity at or
		// below TriggerChance makes it certain.
		if (UnityEngine.Random.Range(0f, 1f) < this.TriggerChance / intensity)
		{
			enemy.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Wound, 1, true);
		}
	}
}
