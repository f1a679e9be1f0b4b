/*
 * Passive skill that makes a monster a champion: it multiplies health, damage, mana, experience
 * and gold, sets a fixed number of actions per turn, and scales poison and regeneration down. It
 * also supplies the champion tooltip. The encounter and reward fields are only declared here.
 */
using System.Collections.Generic;
using UnityEngine;
using o = UnityEngine;

public class PassiveChampion : PassiveSkill {

	public float HealthMultiplier = 3f;
	public int ActionCount = 2;
	public float DamageMultiplier = 1.5f;
	public float ManaMultiplier = 2f;
	public float DebuffMultiplier = 1f;
	public float DifficultyBonus = 4000f;
	public int EncounterLevel = 1;
	public int RewardQuantity = 3;
	public List<GameObject> EncounterMonsters;
	public GameObject Reward6thStar;

	public override void OnCalculateStats(Monster monster) {
		MonsterStats monsterStats = monster.CurrentStats;
		monsterStats.damageMultiplicator *= this.DamageMultiplier;
		monsterStats.healthMulti *= this.HealthMultiplier;
		// The action count is assigned, not multiplied, so it overrides any earlier value.
		monsterStats.actionCount = this.ActionCount;
		monsterStats.manaRegenerationMulti *= this.ManaMultiplier;
		monsterStats.manaMulti *= this.ManaMultiplier;
		// Mathf.Lerp clamps its factor to 0–1, so level 20 gives 0.415 and every level from 40 up
		// gives 0.33.
		monsterStats.poisonMultiplicator *= Mathf.Lerp(0.5f, 0.33f, (float)monster.Level / 40f);
		monsterStats.ExpMultiplicator *= 5f;
		monsterStats.GoldMultiplicator *= 5f;
		monsterStats.DifficultyRatingBonus += this.DifficultyBonus;
		monsterStats.regenMultiplicator *= 0.5f;
		monsterStats.debuffMultiplicator *= this.DebuffMultiplier;
		monster.CurrentStats = monsterStats;
	}

	public override string GetTooltip(Monster monster) {
		return Utils.LOCA("Increased Health, Attack & Mana Regeneration. \n Can act multiple times per turn.", ELoca.BuffDescription);
	}
}
