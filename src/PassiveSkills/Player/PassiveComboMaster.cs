/*
 * Passive skill that adds a bonus hit to damage actions whose caster passes the type check and, if
 * set, the element restriction. The hit goes to the single target or to the healthiest monster in
 * a target list. Its damage scales with the attack stat plus an optional second stat, and it plays
 * an animation when one is assigned.
 */
using UnityEngine;

public class PassiveComboMaster : PassiveSkill {

	public float DamageValue = 0.25F;
	public float StatScaling;
	public EElement ElementRestriction = EElement.NoElement;
	public EStat ScaleStat;
    public GameObject AnimElement;
	public EMonsterType TypeRestriction;

	public override void OnAllyActionDamageStarted(Monster monster, ActionDamage action) {
		// A non-aura copy reacts only to its owner's own attacks.
		if (!this.IsAura && monster != action.Action.Caster) {
			return;
		}
		if (!action.Action.Caster.IsType(this.TypeRestriction)) {
			return;
		}
		// NoElement disables the check; otherwise either the action's element or its type element
		// must match.
		if ((this.ElementRestriction != EElement.NoElement) && ((action.Element != this.ElementRestriction) && (action.TypeElement != this.ElementRestriction))) {
			return;
		}
		Monster target = null;
		if (action.Action.Target is Monster) {
			target = (Monster)action.Action.Target;
		} else {
			// Dead list members are not skipped here; the strict comparison keeps the first
			// monster listed when two tie.
			foreach (Monster candidate in ((MonsterList)action.Action.Target).Monsters) {
				if ((target == null) || (candidate.CurrentHealth > target.CurrentHealth)) {
					target = candidate;
				}
			}
		}
		// Example: attack value 100 gives 25; with StatScaling 0.5 and a scale stat of 80, 40 more
		// makes 65.
		float bonusDamage = this.DamageValue * action.GetAttackStatValue();
		if (this.StatScaling > 0f) {
			bonusDamage += this.StatScaling * action.Action.Caster.CurrentStats.GetStat(this.ScaleStat);
		}
		action.AddDamageToQueue(target, bonusDamage, action.GetLastDamageQueueItemForMonster(target).time + 0.4f, null, EProcType.None);
		if (!base.IsPreview(action.Action)) {
			action.Action.Duration += 0.4f;
		}
		if (!base.IsPreview(action.Action) && this.AnimElement != null) {
            Timer.StartTimer(action.gameObject, action.GetLastDamageQueueItemForMonster(target).time - 0.2f, new Timer.TimeoutFunctionMonster(ProcAnimElement), target);
		}
	}

    public void ProcAnimElement(Monster target) {
        global::AnimElement.PlayAnimElement(this.AnimElement, target.GetCenterPosition(), target.Direction == -1);
    }

}
