/*
 * Passive skill that scales chosen equipment stats for monsters of one type, as a multiplier for
 * the equipment stat calculation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using o = UnityEngine;

public class PassiveBlacksmithing : PassiveSkill {

	public List<EStat> Stats;
	public EMonsterType TypeRestriction;

	public float Bonus = 0.1F;

	public override float GetEquipmentStatMultiplier(Monster monster, Equipment equipment, EStat stat) {
		// Both conditions must hold; with Bonus 0.1 a listed stat gets a factor of 1.1, and every
		// other case returns the neutral 1.
		if (monster.IsType(this.TypeRestriction) && this.Stats.Contains(stat)) return (1F + this.Bonus);
		return 1F;
	}

}
