/*
 * Passive skill that shields each living ally of the owner when its burn damage ticks, as long as
 * the owner is alive.
 */
using UnityEngine;
using o = UnityEngine;

public class PassiveBurningFaith : PassiveSkill {

	public float Shield = 0.1F;

	public override void OnTriggerBurnDamage(Monster monster, Monster enemy, int damage, float intensity) {
		if (!monster.IsDead()) {
			foreach (Monster ally in CombatController.Instance.GetAlliedMonsters(monster)) {
				if (!ally.IsDead()) {
					// The shield scales with each ally's own maximum health; 1000 max health × 0.1
					// × intensity 0.5 gives 50.
					ally.AddShield(monster, Mathf.RoundToInt(ally.MaxHealth * this.Shield * intensity));
				}
			}
		}
	}

}
