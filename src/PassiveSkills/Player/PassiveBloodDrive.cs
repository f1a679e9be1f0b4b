/*
 * Passive skill that may turn burn, poison and congeal damage on an enemy into delayed Bleed on
 * that enemy. The first successful roll registers a BloodDriveUpkeepTrigger on the enemy. Later
 * rolls append their damage to that trigger instead of adding another one. When the trigger runs,
 * it adds one Bleed stack per stored amount, feeds each amount into the Bleed buff and plays the
 * animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using o = UnityEngine;

public class BloodDriveUpkeepTrigger : AbstractUpkeepTrigger {

	/// <summary>
	/// One entry per successful roll still waiting for the upkeep to run; its count sets how many
	/// Bleed stacks are added.
	/// </summary>
	public List<int> Damages { get; set; }

    protected GameObject animElement;

    public BloodDriveUpkeepTrigger(int damage, GameObject animElement) {
		this.Damages = new List<int>();
		this.Damages.Add(damage);
        this.animElement = animElement;
	}

	public override void Execute() {
		// All stacks are added in one call, and the returned buff receives every stored damage
		// amount.
		BleedBuff bleedBuff = (BleedBuff)this.Monster.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Bleed, this.Damages.Count);
		foreach (int damage in this.Damages) {
			bleedBuff.AddDamage(Mathf.RoundToInt((float)damage));
		}
        AnimElement.PlayAnimElement(animElement, this.Monster.GetCenterPosition());
	}

}


public class PassiveBloodDrive : PassiveSkill {

	public float Chance = 0.5F;
	public float DamageConversion = 0.5F;
    public GameObject AnimElement;

	public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager) {
		return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Bleed);
	}

	/// <summary>
	/// The three damage-over-time hooks share TriggerBloodDrive, passing the damaged enemy and the
	/// raw tick damage.
	/// </summary>
	public override void OnTriggerBurnDamage(Monster monster, Monster enemy, int damage, float intensity) {
		this.TriggerBloodDrive(enemy, damage);
	}

	public override void OnTriggerPoisonDamage(Monster monster, Monster enemy, int damage, float intensity) {
		this.TriggerBloodDrive(enemy, damage);
	}

	public override void OnTriggerCongealDamage(Monster monster, Monster enemy, int damage, float intensity) {
		this.TriggerBloodDrive(enemy, damage);
	}

	private void TriggerBloodDrive(Monster enemy, int damage) {
		// The damage is converted before the chance roll; with the default 0.5 a tick of 30 stores
		// 15.
		damage = Mathf.RoundToInt((float)(damage * this.DamageConversion));
		if (UnityEngine.Random.Range(0F, 1F) < this.Chance) {
			// Reusing the enemy's existing trigger keeps one pending trigger per enemy, so several
			// ticks in one turn resolve together.
			AbstractUpkeepTrigger upkeepTrigger = CombatController.Instance.UpkeepManager.GetTriggerByType(enemy, typeof(BloodDriveUpkeepTrigger));
			if (upkeepTrigger != null) {
				((BloodDriveUpkeepTrigger)upkeepTrigger).Damages.Add(damage);
				return;
			}
            enemy.AddUpkeepTrigger(new BloodDriveUpkeepTrigger(damage, this.AnimElement), 0.4F);
		}
	}

}
