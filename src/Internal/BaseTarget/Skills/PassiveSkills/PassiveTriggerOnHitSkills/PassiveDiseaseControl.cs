/*
 * Scales incoming damage by (1 − DamageReduction × attacker bypass) raised to the attacker's total
 * debuff strength. Example: 0.05, bypass 1, strength 3 gives about 0.857.
 */
using UnityEngine;

public class PassiveDiseaseControl : PassiveSkill {

	public float DamageReduction = 5f / 100f;

	public override void OnBeingHit(ActionDamage action, Monster target, Monster attacker, ref float damage)
	{
		damage = damage * Mathf.Pow(1 - DamageReduction * attacker.CurrentStats.DamageReductionBypass, attacker.BuffManager.GetTotalDebuffStrength());
	}
}
