/*
 * Passive skill that raises damage while the combo meter is at zero and adds an extra hit to each
 * damage action. The hit goes to the single target or to the healthiest living member of a target
 * list, with a scheduled animation outside previews.
 */
using UnityEngine;

public class PassiveComboInitiator : PassiveSkill {

	public float DamageBonus = 0.25F;
	public float AdditionalHitDamage = 0.3F;
    public GameObject AnimElement;

	public override void OnCalculateStats(Monster monster) {
		// Zero hits on the combo meter means no combo is running yet, so the bonus only applies
		// while the counter is 0.
		if (CombatController.Instance.ComboMeter.HitCounter == 0) {
			MonsterStats monsterStats = monster.CurrentStats;
			monsterStats.damageMultiplicator *= (1F + this.DamageBonus);
			monster.CurrentStats = monsterStats;
		}
	}

	public override void OnActionDamageStarted(ActionDamage action) {
		Monster target = null;
		if (action.Action.Target is Monster) {
			target = (Monster)action.Action.Target;
		} else {
			foreach (Monster monster in ((MonsterList)action.Action.Target).Monsters) {
				if (!monster.IsDead()) {
					if ((target == null) || (monster.CurrentHealth > target.CurrentHealth)) {
						target = monster;
					}
				}
			}
		}
		if (target != null) {
			// The extra hit deals 0.3 times the action's attack stat value and lands 0.4 after the
			// last hit queued on that target.
			action.AddDamageToQueue(target, this.AdditionalHitDamage * action.GetAttackStatValue(), action.GetLastDamageQueueItemForMonster(target).time + 0.4f, null, EProcType.None);
			if (!base.IsPreview(action.Action)) {
				action.Action.Duration += 0.4f;
			}
			if (!base.IsPreview(action.Action)) {
                // The last item is read again after the extra hit is queued, and the animation
                // starts 0.2 before that time.
                Timer.StartTimer(action.gameObject, action.GetLastDamageQueueItemForMonster(target).time - 0.2f, new Timer.TimeoutFunctionMonster(ProcAnimElement), target);
			}
		}
	}

    public void ProcAnimElement(Monster target) {
        global::AnimElement.PlayAnimElement(this.AnimElement, target.GetCenterPosition(), target.Direction == -1);
    }

}
