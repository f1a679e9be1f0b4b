/*
 * Passive skill that adds one extra stack to buffs a monster applies to itself.
 */
using UnityEngine;
using o = UnityEngine;

public class PassiveBuffMastery : PassiveSkill {

	public override int GetAdditionalBuffStackCountIncrease(Monster monster, Monster source, BuffManager.BuffType type) {
		// Buffs from any other source get no extra stack.
		if (source == monster) return 1;
		return 0;
	}

}
