/*
 * Passive skill that shields a monster each time it receives special-buff stacks, in proportion to
 * the number of stacks.
 */
using UnityEngine;
using o = UnityEngine;

public class PassiveChargingShield : PassiveSkill {

	public float ShieldAmount = 50f;

	public override void OnReceiveSpecialBuff(Monster monster, BuffManager.ESpecialBuff specialBuff, int stacks, bool triggerEffects) {
		// The float is cast to int before the multiplication, so 50 per stack gives 150 for 3
		// stacks. Any received special buff triggers the shield, not only Charge.
		monster.AddShield(monster, (int)this.ShieldAmount * stacks);
	}

}
