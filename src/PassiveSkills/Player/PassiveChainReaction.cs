/*
 * Passive skill that makes a single-target attack also notify the buff managers of every other
 * living ally of the target, as if each of them had been targeted by the same action.
 */
using System;
using UnityEngine;
using o = UnityEngine;

public class PassiveChainReaction : PassiveSkill {

	public override void OnActionDamageStarted(ActionDamage action) {
		if (action.Action.TargetType == ETargetType.SingleEnemy) {
			foreach (Monster monster in CombatController.Instance.GetAlliedMonsters((Monster)action.Action.Target)) {
				if (monster != (Monster)action.Action.Target && !monster.IsDead()) {
					monster.BuffManager.OnTargetedByActionDamage(action);
				}
			}
		}
	}

}
