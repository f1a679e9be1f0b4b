/*
 * Passive skill that appends one extra heal to a heal action, aimed at the ally with the lowest
 * health ratio after heals already queued in the action. The heal amount is a weighted sum of the
 * caster's magic, attack and defense.
 */
using UnityEngine;

public class PassiveComboHealing : PassiveSkill {

	public float HealAttackScale;
	public float HealMagicScale = 1F;
	public float HealDefenseScale;

	public override void OnActionHealStarted(ActionHeal action) {
		Monster target = null;
		// Starts above 1 so that even an ally at full health, clamped to 1, can be chosen.
		float lowestHealthRatio = 1.1F;
		foreach (Monster monster in CombatController.Instance.GetAlliedMonsters(action.Action.Caster)) {
			// Dead allies are considered only when this is a revive action targeting that ally.
			if (!monster.IsDead() || (action.GetComponent<ActionRevive>() != null && (action.Action.Target as Monster) == monster)) {
				int queuedHeal = 0;
				for (int i = 0; i < action.Action.ActionQueue.Count; i++) {
					ActionHeal.HealQueueItem healQueueItem = action.Action.ActionQueue[i] as ActionHeal.HealQueueItem;
					if (healQueueItem != null && healQueueItem.target == monster) {
						// Queued heals are estimated with the caster's heal multiplier and the
						// target's received-heal multiplier, so allies already being healed rank
						// lower.
						queuedHeal += Mathf.RoundToInt(healQueueItem.healAmount * action.Action.Caster.CurrentStats.healMultiplicator * monster.CurrentStats.receiveHealMultiplicator);
					}
				}
				// Example: 400/1000 health plus a 300 queued heal gives 0.7.
				float healthRatio = Mathf.Clamp01((float)(monster.CurrentHealth + queuedHeal) / (float)monster.MaxHealth);
				if (healthRatio < lowestHealthRatio) {
					lowestHealthRatio = healthRatio;
					target = monster;
				}
			}
		}
		MonsterStats currentStats = action.Action.Caster.CurrentStats;
		float healAmount = currentStats.magic * this.HealMagicScale + currentStats.attack * this.HealAttackScale + currentStats.defense * this.HealDefenseScale;
		// The extra heal lands 0.5 after the last item currently in the queue.
		action.AddHealToQueue(target, healAmount, action.Action.ActionQueue[action.Action.ActionQueue.Count - 1].time + 0.5f);
		if (!base.IsPreview(action.Action)) {
			action.Action.Duration += 0.5f;
		}
	}

}
