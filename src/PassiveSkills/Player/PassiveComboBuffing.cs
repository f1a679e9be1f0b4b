/*
 * Passive skill that adds one extra random buff to a buff action. It targets the caster, the
 * single target, or a random eligible member of a target list. The extra buff is queued 0.4 after
 * the action's last buff and the action is extended by the same amount. A list member counts as
 * eligible only if some buff type still has room for another stack once this action's queued buffs
 * are counted.
 */
using System;
using UnityEngine;
using o = UnityEngine;

public class PassiveComboBuffing : PassiveSkill {

	public override void OnAllyActionBuffStarted(Monster monster, ActionBuff action) {
		// A non-aura copy reacts only to its owner's own buff actions; an aura reacts to every
		// ally's.
		if (this.IsAura || action.Action.Caster == monster) {
			Monster buffTarget = null;
			// AllEnemies buff actions are redirected to the caster.
			if (action.Action.TargetType == ETargetType.Self || action.Action.TargetType == ETargetType.AllEnemies) {
				buffTarget = action.Action.Caster;
			} else if (action.Action.Target is Monster) {
				buffTarget = (Monster)action.Action.Target;
			} else {
				MonsterList monsterList = (MonsterList)action.Action.Target;
				// Starting below any roll ensures the first eligible candidate is chosen. Each
				// later candidate replaces it only with a higher roll, which amounts to a uniform
				// random pick.
				float highestRoll = -1f;
				foreach (Monster candidate in monsterList.Monsters) {
					if (!candidate.IsDead() && this.CanApplyNewBuffs(candidate, action)) {
						float roll = UnityEngine.Random.Range(0f, 1f);
						if (roll > highestRoll) {
							buffTarget = candidate;
							highestRoll = roll;
						}
					}
				}
			}
			// When no list member is eligible, nothing is queued and the duration is unchanged.
			if (buffTarget != null) {
				action.AddToQueue(new BuffSourceChain(action.Action, action.Action.Caster), buffTarget, action.GetLastBuffQueueItem().time + 0.4f, BuffManager.BuffType.Random);
				action.Action.Duration += 0.4f;
			}
		}
	}

	protected bool CanApplyNewBuffs(Monster monster, ActionBuff actionBuff) {
		// Tries every buff type by integer index up to BuffTypeCount and stops at the first one
		// with room.
		for (int i = 0; i < BuffManager.BuffTypeCount; i++) {
			if (this.CanApplyBuff((BuffManager.BuffType)i, monster, actionBuff)) {
				return true;
			}
		}
		return false;
	}

	protected bool CanApplyBuff(BuffManager.BuffType buffType, Monster monster, ActionBuff actionBuff) {
		// Existing stacks plus those already queued by this action: with 2 stacks, 1 queued and a
		// maximum of 3, the count reaches 3 and the type is full.
		int buffStacks = monster.BuffManager.GetBuffStacks(buffType);
		for (int i = 0; i < actionBuff.Action.ActionQueue.Count; i++) {
			ActionBuff.BuffQueueItem buffQueueItem = actionBuff.Action.ActionQueue[i] as ActionBuff.BuffQueueItem;
			if (buffQueueItem != null && buffQueueItem.target == monster && buffQueueItem.buffType == buffType) {
				buffStacks++;
			}
		}
		return buffStacks < monster.BuffManager.GetBuffMaxStackCount(buffType, actionBuff.Action.Caster);
	}

}
