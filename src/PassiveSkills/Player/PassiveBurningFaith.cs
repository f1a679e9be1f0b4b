using UnityEngine;
using o = UnityEngine;

public class PassiveBurningFaith : PassiveSkill {

	public float Shield = 0.1F;

	public override void OnTriggerBurnDamage(Monster monster, Monster enemy, int damage, float intensity) {
		if (!monster.IsDead()) {
			foreach (Monster monster2 in CombatController.Instance.GetAlliedMonsters(monster)) {
				if (!monster2.IsDead()) {
					monster2.AddShield(monster, Mathf.RoundToInt(monster2.MaxHealth * this.Shield * intensity));
				}
			}
		}
	}

}
