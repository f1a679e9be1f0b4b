/*
 * Passive skill that may remove a random debuff from a monster when it receives a buff.
 */
using System;
using UnityEngine;
using o = UnityEngine;

public class PassiveBuffingRestore : PassiveSkill {

	public float Chance = 0.5F;

	public override void OnApplyBuff(Monster initiator, Monster target, BuffManager.BuffType buffType, float intensity) {
		// The chance scales with intensity, so an intensity of 0.5 lowers the default 0.5 to 0.25.
		if (UnityEngine.Random.Range(0F, 1F) < this.Chance * intensity) {
			target.BuffManager.RemoveRandomDebuff();
		}
	}

}
