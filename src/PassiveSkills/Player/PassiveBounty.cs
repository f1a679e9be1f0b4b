/*
 * Passive skill that gives the owning monster random buffs when an enemy dies, with buffCount
 * rolls per death.
 */
using UnityEngine;
using o = UnityEngine;

public class PassiveBounty : PassiveSkill {

	public int buffCount = 2;
	
	public override void OnEnemyDeath(Monster monster, Monster enemy) {
		for (int i = 0; i < this.buffCount; i++) {
			monster.BuffManager.AddRandomBuff(new BuffSourceChain(this, monster));
		}
	}

}
