using System;
using UnityEngine;
using o = UnityEngine;

public class PassiveComboBuffing : PassiveSkill {

	public override void OnAllyActionBuffStarted(Monster monster, ActionBuff action) {
		if (this.IsAura || action.Action.Caster == monster) {
			Monster monster2 = null;
			if (action.Action.TargetType == ETargetType.Self || action.Action.TargetType == ETargetType.AllEnemies) {
				monster2 = action.Action.Caster;
			} else if (action.Action.Target is Monster) {
				monster2 = (Monster)action.Action.Target;
			} else {
				MonsterList monsterList = (MonsterList)action.Action.Target;
				float num = -1f;
				foreach (Monster monster3 in monsterList.Monsters) {
					if (!monster3.IsDead() && this.CanApplyNewBuffs(monster3, action)) {
						float num2 = UnityEngine.Random.Range(0f, 1f);
						if (num2 > num) {
							monster2 = monster3;
							num = num2;
						}
					}
				}
			}
			if (monster2 != null) {
				action.AddToQueue(new BuffSourceChain(action.Action, action.Action.Caster), monster2, action.GetLastBuffQueueItem().time + 0.4f, BuffManager.BuffType.Random);
				action.Action.Duration += 0.4f;
			}
		}
	}

	protected bool CanApplyNewBuffs(Monster monster, ActionBuff actionBuff) {
		for (int i = 0; i < BuffManager.BuffTypeCount; i++) {
			if (this.CanApplyBuff((BuffManager.BuffType)i, monster, actionBuff)) {
				return true;
			}
		}
		return false;
	}

	protected bool CanApplyBuff(BuffManager.BuffType buffType, Monster monster, ActionBuff actionBuff) {
		int num = monster.BuffManager.GetBuffStacks(buffType);
		for (int i = 0; i < actionBuff.Action.ActionQueue.Count; i++) {
			ActionBuff.BuffQueueItem buffQueueItem = actionBuff.Action.ActionQueue[i] as ActionBuff.BuffQueueItem;
			if (buffQueueItem != null && buffQueueItem.target == monster && buffQueueItem.buffType == buffType) {
				num++;
			}
		}
		return num < monster.BuffManager.GetBuffMaxStackCount(buffType, actionBuff.Action.Caster);
	}

}
