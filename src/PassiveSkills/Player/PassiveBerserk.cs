/*
 * Passive skill that grants the caster Charge stacks when one hit removes a large enough share of
 * the target's maximum health. Champion encounters use a lower threshold.
 */
using System;
using UnityEngine;
using o = UnityEngine;

public class PassiveBerserk : PassiveSkill {

	public float DamageTreshold = 0.25F;
	public float ChampionTreshold = 0.1F;
	public int ChargeStacks = 5;

	public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager) {
		return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Charge);
	}

	public override void OnActionDamagePostHit(ActionDamage action, Monster target, float damage, bool isCritical) {
		// The bonus runs only when the caster's skill manager reports this is the first trigger of
		// this skill in the current action.
		if (action.Action.Caster.SkillManager.CheckOncePerActionTrigger(this)) {
			// Example: 300 damage against 1000 max health gives 0.3, above the 0.25 threshold, so
			// the caster gains 5 Charge; in a champion encounter 0.15 is enough because it beats
			// 0.1.
			float lostHealthPercentage = (damage / target.MaxHealth);

			if (lostHealthPercentage > this.DamageTreshold || (CombatController.Instance.CurrentEncounter.IsChampion && (lostHealthPercentage > this.ChampionTreshold))) {
				action.Action.Caster.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Charge, this.ChargeStacks);
			}
		}
	}

}
