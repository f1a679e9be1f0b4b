/*
 * Passive skill that turns Charge stacks, capped at StackCap, into more damage per hit, lower
 * damage reduction and a lower mana modifier. Hits use the stack snapshot from the start of the
 * action, while stats and mana read the current stacks.
 */
using System;
using UnityEngine;
using o = UnityEngine;

public class PassiveChargedUp : PassiveSkill {

	public float IncreaseValue = 0.01F;
	public int StackCap = 10;

	public override void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical, EProcType procType) {
		// Example: 25 stacks are capped to 10, so each hit deals 1.1 times its damage.
		damage = (damage * (1F + (this.GetStackCount(action.Action.Caster.BuffManager.ChargeStackAtStartOfAction) * this.IncreaseValue)));
	}

	public override void OnCalculateStats(Monster monster) {
		MonsterStats monsterStats = monster.CurrentStats;
		// The same capped count multiplies damage reduction by 0.9 at 10 stacks.
		monsterStats.damageReduction *= (1F - (this.IncreaseValue * this.GetStackCount(monster.BuffManager.GetSpecialBuffStacks(BuffManager.ESpecialBuff.Charge))));
		monster.CurrentStats = monsterStats;
	}

	public override float GetManaModifier(BaseAction action, Monster monster) {
		// Returns a negative modifier, -0.1 at 10 stacks; with no stacks it is 0.
		return -this.GetStackCount(monster.BuffManager.GetSpecialBuffStacks(BuffManager.ESpecialBuff.Charge)) * this.IncreaseValue;
	}

	private int GetStackCount(int stackCount) {
		return Mathf.Min(this.StackCap, stackCount);
	}

}
