using System;
using UnityEngine;
using o = UnityEngine;

public class PassiveCenterOfMass : PassiveSkill {

	public float Bonus = 0.2F;

	public override void PostActionDamageStarted(ActionDamage action) {
		if (action.Action.TargetType == ETargetType.AllEnemies) {
			Monster monster = null;
			foreach (Monster monster2 in ((MonsterList)action.Action.Target).Monsters) {
				if (monster == null || monster2.CurrentHealth > monster.CurrentHealth) {
					monster = monster2;
				}
			}
			for (int i = 0; i < action.Action.ActionQueue.Count; i++) {
				ActionDamage.DamageQueueItem damageQueueItem = action.Action.ActionQueue[i] as ActionDamage.DamageQueueItem;
				if (damageQueueItem != null && damageQueueItem.target == monster) {
					damageQueueItem.baseDamage = (damageQueueItem.baseDamage * (1F + Bonus));
				}
			}
		}
	}

	public override void PostActionHealStarted(ActionHeal action) {
		if (action.Action.TargetType == ETargetType.AllAllies) {
			Monster monster = null;
			foreach (Monster current in ((MonsterList)action.Action.Target).Monsters) {
				if (monster == null || (current.MaxHealth - current.CurrentHealth) > (monster.MaxHealth - monster.CurrentHealth)) {
					monster = current;
				}
			}
			for (int i = 0; i < action.Action.ActionQueue.Count; i++) {
				ActionHeal.HealQueueItem healQueueItem = action.Action.ActionQueue[i] as ActionHeal.HealQueueItem;
				if (healQueueItem != null && healQueueItem.target == monster) {
					healQueueItem.healAmount = (healQueueItem.healAmount * (1F + Bonus));
				}
			}
		}
	}

}
