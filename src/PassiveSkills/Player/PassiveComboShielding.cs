/*
 * Passive skill that appends one extra shield to a shield action, aimed at the living ally whose
 * shield, including shields already queued in this action, is smallest relative to its maximum
 * health.
 */
using System.Collections.Generic;
using UnityEngine;

public class PassiveComboShielding : PassiveSkill {

	public float DefenseScale = 0.5F;

	public override void OnActionShieldStarted(ActionShield action) {
		Monster target = null;
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(action.Action.Caster);
		// A starting ratio of 100 is above any realistic shield-to-health ratio, so the first
		// living ally is always taken.
		float lowestShieldRatio = 100F;
		foreach (Monster monster in alliedMonsters) {
			if (!monster.IsDead()) {
				float totalShield = monster.Shield;
				foreach (ActionQueueItem actionQueueItem in action.Action.ActionQueue) {
					ActionShield.ShieldQueueItem shieldQueueItem = actionQueueItem as ActionShield.ShieldQueueItem;
					if (shieldQueueItem != null && shieldQueueItem.target == monster) {
						totalShield += shieldQueueItem.shieldAmount;
					}
				}
				// Example: 200 current shield plus 100 queued on 1000 max health gives 0.3.
				float shieldRatio = totalShield / monster.MaxHealth;
				if (shieldRatio < lowestShieldRatio) {
					lowestShieldRatio = shieldRatio;
					target = monster;
				}
			}
		}
		// The timing is based on the queue item at ActionQueueCounter, not the last item; the
		// amount is half the caster's defense by default.
		action.AddShieldToQueue(target, action.Action.Caster.CurrentStats.defense * this.DefenseScale, action.Action.ActionQueue[action.Action.ActionQueueCounter].time + 0.5f);
		if (!base.IsPreview(action.Action)) {
			action.Action.Duration += 0.5f;
		}
	}

}
