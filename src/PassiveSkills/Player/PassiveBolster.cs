/*
 * Passive skill that schedules random buffs after a heal action starts, delaying each buff with a
 * timer. Preview runs return early, so no timers are scheduled and the duration is not changed.
 */
using System;
using UnityEngine;
using o = UnityEngine;

public class PassiveBolster : PassiveSkill {

	public override void PostActionHealStarted(ActionHeal action) {
		if (this.IsPreview(action.Action)) return;
		int counter = 0;
		// For AllAllies and AllEnemies heals, each living ally of the caster gets one buff, spaced
		// 0.2 apart; with three living allies the timers fire at Duration, Duration+0.2 and
		// Duration+0.4.
		if (action.Action.TargetType == ETargetType.AllAllies || action.Action.TargetType == ETargetType.AllEnemies) {
			foreach (Monster monster in CombatController.Instance.GetAlliedMonsters(action.Action.Caster)) {
				if (!monster.IsDead()) {
					Timer.StartTimer(action.gameObject, action.Action.Duration + (0.2F * counter), new Timer.TimeoutFunctionMonster2(TriggerBuff), action.Action.Caster, monster);
					counter++;
				}
			}
		} else if (action.Action.TargetType == ETargetType.Self) {
			// Self-targeted heals give the caster two buffs, 0.4 apart.
			for (int i = 0; i < 2; i++) {
				Timer.StartTimer(action.gameObject, action.Action.Duration + (0.4F * counter), new Timer.TimeoutFunctionMonster2(TriggerBuff), action.Action.Caster, action.Action.Caster);
				counter++;
			}
		} else {
			// Any other target type is treated as a single Monster target, which receives two
			// buffs 0.4 apart.
			for (int i = 0; i < 2; i++) {
				Timer.StartTimer(action.gameObject, action.Action.Duration + (0.4F * counter), new Timer.TimeoutFunctionMonster2(TriggerBuff), action.Action.Caster, (Monster)action.Action.Target);
				counter++;
			}
		}
		// The action is lengthened by a fixed 0.7 whatever the number of scheduled timers.
		action.Action.Duration += 0.7F;
	}

	private void TriggerBuff(Monster source, Monster target) {
		target.BuffManager.AddRandomBuff(new BuffSourceChain(this, source));
	}
}
