/*
 * Passive skill that makes later hits, heals and shields of one action stronger, using the
 * action's running counter for each kind.
 */
using UnityEngine;
using o = UnityEngine;

public class PassiveCascade : PassiveSkill {

	public float DamageBonus = 0.1F;

	public override void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical, EProcType procType) {
		// Example: with a CurrentHit of 3 and DamageBonus 0.1, the hit deals 1.3 times its damage;
		// the heal and shield hooks below apply the same formula with their own counters.
		damage = (damage * (1F + (action.CurrentHit * this.DamageBonus)));
	}

	public override void OnActionHealTarget(ActionHeal action, Monster target, ref float healAmount) {
		healAmount = (healAmount * (1F + (action.CurrentHeal * this.DamageBonus)));
	}

	public override void OnActionShieldTarget(ActionShield action, Monster target, ref float shieldAmount) {
		shieldAmount = (shieldAmount * (1F + (action.CurrentShield * this.DamageBonus)));
	}

}
