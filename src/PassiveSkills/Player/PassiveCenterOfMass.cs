/*
 * Passive skill that boosts every queued part of an AllEnemies attack aimed at the healthiest
 * target, and every queued part of an AllAllies heal aimed at the most injured ally. It works
 * after the action has started, by editing the base amounts already in its ActionQueue.
 */
using System;
using UnityEngine;
using o = UnityEngine;

public class PassiveCenterOfMass : PassiveSkill {

	public float Bonus = 0.2F;

	public override void PostActionDamageStarted(ActionDamage action) {
		if (action.Action.TargetType == ETargetType.AllEnemies) {
			Monster healthiestTarget = null;
			// The scan does not skip dead monsters, and the strict comparison keeps the first
			// monster listed when two tie.
			foreach (Monster candidate in ((MonsterList)action.Action.Target).Monsters) {
				if (healthiestTarget == null || candidate.CurrentHealth > healthiestTarget.CurrentHealth) {
					healthiestTarget = candidate;
				}
			}
			// Every queue item for that target is boosted, so a multi-hit attack raises each hit
			// by 20 percent.
			for (int i = 0; i < action.Action.ActionQueue.Count; i++) {
				ActionDamage.DamageQueueItem damageQueueItem = action.Action.ActionQueue[i] as ActionDamage.DamageQueueItem;
				if (damageQueueItem != null && damageQueueItem.target == healthiestTarget) {
					damageQueueItem.baseDamage = (damageQueueItem.baseDamage * (1F + Bonus));
				}
			}
		}
	}

	public override void PostActionHealStarted(ActionHeal action) {
		if (action.Action.TargetType == ETargetType.AllAllies) {
			Monster mostInjuredTarget = null;
			// Injury is measured as missing health in absolute points, so an ally at 600/1000 (400
			// missing) wins over one at 50/200 (150 missing).
			foreach (Monster current in ((MonsterList)action.Action.Target).Monsters) {
				if (mostInjuredTarget == null || (current.MaxHealth - current.CurrentHealth) > (mostInjuredTarget.MaxHealth - mostInjuredTarget.CurrentHealth)) {
					mostInjuredTarget = current;
				}
			}
			for (int i = 0; i < action.Action.ActionQueue.Count; i++) {
				ActionHeal.HealQueueItem healQueueItem = action.Action.ActionQueue[i] as ActionHeal.HealQueueItem;
				if (healQueueItem != null && healQueueItem.target == mostInjuredTarget) {
					healQueueItem.healAmount = (healQueueItem.healAmount * (1F + Bonus));
				}
			}
		}
	}

}
