/*
 * Passive skill that may grant a configured buff to a monster that receives a shield, and reports
 * that buff as its overlay icon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using o = UnityEngine;

public class PassiveBarricade : PassiveSkill {

	public BuffManager.BuffType Buff;
	public float Chance = 0.05F;

	/// <summary>
	/// Filled lazily on the first overlay request and never cleared, so a Buff value changed after
	/// that call is not reflected here.
	/// </summary>
	protected List<BuffManager.BuffType> overlayBuffs = new List<BuffManager.BuffType>();

	public override List<BuffManager.BuffType> GetOverlayBuffs() {
		if (this.overlayBuffs.Count == 0) this.overlayBuffs.Add(this.Buff);
		return this.overlayBuffs;
	}

	public override void OnApplyShield(Monster source, Monster target, int shieldAmount) {
		// With the default Chance of 0.05, roughly one shield in twenty also grants the buff,
		// credited to this skill and the shield's source.
		if (UnityEngine.Random.Range(0F, 1F) < this.Chance) {
			target.BuffManager.AddBuff(new BuffSourceChain(this, source), this.Buff);
		}
	}

}
