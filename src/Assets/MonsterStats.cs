/*
 * Holds a monster's flat stats, their multipliers and many combat modifiers in one value type.
 * GetStat, SetStat, GetMultiplicator and SetMultiplicator map EStat values onto these fields, and
 * IncreaseStat combines GetStat with SetStat. Two helpers scale the shield and heal multipliers by
 * level for monsters that are not keeper monsters. Because this is a struct, calling these methods
 * on a copy changes only that copy, not the stored original.
 */
using UnityEngine;

public struct MonsterStats
{
	public float GetShieldMultiplicator(Monster monster, bool wildMonsterShieldMultiplicator)
	{
		float multiplicator = this.receiveShieldMultiplicator;
		if (!monster.IsKeeperMonster && wildMonsterShieldMultiplicator)
		{
			// Level is clamped to 0..40, giving a factor from 0.5 to 2.1. Level 10 gives 0.9, and
			// a level 40 champion gets 2.1 × 1.5 = 3.15.
			multiplicator *= 0.5f + (float)Mathf.Clamp(monster.Level, 0, 40) * 0.04f;
			if (monster.IsChampion)
			{
				multiplicator *= 1.5f;
			}
		}
		return multiplicator;
	}

	public float GetHealMultiplicator(Monster monster)
	{
		float multiplicator = this.healMultiplicator;
		if (!monster.IsKeeperMonster)
		{
			// Uses the same scheme with 0.25 plus 0.035 per level. Level 20 gives 0.95, level 40
			// gives 1.65, and champions take another 1.5 times.
			multiplicator *= 0.25f + (float)Mathf.Clamp(monster.Level, 0, 40) * 0.035f;
			if (monster.IsChampion)
			{
				multiplicator *= 1.5f;
			}
		}
		return multiplicator;
	}

	public float GetStat(EStat stat)
	{
		switch (stat)
		{
		case EStat.Attack:
			return (float)this.attack;
		case EStat.Magic:
			return (float)this.magic;
		case EStat.Defense:
			return (float)this.defense;
		case EStat.Health:
			return (float)this.health;
		case EStat.Mana:
			return (float)this.mana;
		case EStat.CritChance:
			return this.critChance;
		case EStat.CritDamage:
			return this.critDamage;
		case EStat.ManaRegen:
			return (float)this.manaRegeneration;
		case EStat.Damage:
			return this.damageMultiplicator;
		case EStat.DamageReduction:
			return this.damageReduction;
		// AttackMagic and any other unlisted stat read as 0.
		default:
			return 0f;
		}
	}

	public float GetMultiplicator(EStat stat)
	{
		switch (stat)
		{
		case EStat.Attack:
			return this.attackMulti;
		case EStat.Magic:
			return this.magicMulti;
		case EStat.Defense:
			return this.defenseMulti;
		case EStat.Health:
			return this.healthMulti;
		case EStat.Mana:
			return this.manaMulti;
		case EStat.CritChance:
			return this.critChanceMulti;
		case EStat.CritDamage:
			return this.critDamageMulti;
		case EStat.ManaRegen:
			return this.manaRegenerationMulti;
		case EStat.Damage:
			// Damage and DamageReduction have no separate multiplier and return the same fields as
			// GetStat.
			return this.damageMultiplicator;
		case EStat.DamageReduction:
			return this.damageReduction;
		default:
			return 0f;
		}
	}

	public void SetStat(EStat stat, float value)
	{
		switch (stat)
		{
		case EStat.Attack:
			// Integer stats are truncated toward zero, so 12.9 stores 12 and -1.5 stores -1.
			this.attack = (int)value;
			return;
		case EStat.Magic:
			this.magic = (int)value;
			return;
		case EStat.Defense:
			this.defense = (int)value;
			return;
		case EStat.Health:
			this.health = (int)value;
			return;
		case EStat.Mana:
			this.mana = (int)value;
			return;
		case EStat.CritChance:
			this.critChance = value;
			return;
		case EStat.CritDamage:
			this.critDamage = value;
			return;
		case EStat.ManaRegen:
			this.manaRegeneration = (int)value;
			return;
		case EStat.AttackMagic:
			this.attack = (int)value;
			this.magic = (int)value;
			return;
		case EStat.Damage:
			this.damageMultiplicator = value;
			return;
		case EStat.DamageReduction:
			this.damageReduction = value;
			return;
		default:
			return;
		}
	}

	public void IncreaseStat(EStat stat, float value)
	{
		// AttackMagic needs its own branch because GetStat reads it as 0. Other stats go through
		// GetStat and SetStat, so an attack of 10 increased by 2.7 becomes 12.
		if (stat == EStat.AttackMagic)
		{
			this.attack += (int)value;
			this.magic += (int)value;
		}
		else
		{
			this.SetStat(stat, this.GetStat(stat) + value);
		}
	}

	public void SetMultiplicator(EStat stat, float value)
	{
		switch (stat)
		{
		case EStat.Attack:
			this.attackMulti = value;
			return;
		case EStat.Magic:
			this.magicMulti = value;
			return;
		case EStat.Defense:
			this.defenseMulti = value;
			return;
		case EStat.Health:
			this.healthMulti = value;
			return;
		case EStat.Mana:
			this.manaMulti = value;
			return;
		case EStat.CritChance:
			this.critChanceMulti = value;
			return;
		case EStat.CritDamage:
			this.critDamageMulti = value;
			return;
		case EStat.ManaRegen:
			this.manaRegenerationMulti = value;
			return;
		case EStat.AttackMagic:
			this.attackMulti = value;
			this.magicMulti = value;
			return;
		case EStat.Damage:
			this.damageMultiplicator = value;
			return;
		case EStat.DamageReduction:
			this.damageReduction = value;
			return;
		default:
			return;
		}
	}

	public void AddDodgeChance(float chance)
	{
		// Each addition covers only the remaining share. A chance of 0.2 plus 0.5 gives 0.2 + 0.8
		// × 0.5 = 0.6, so chances between 0 and 1 approach 1 but never pass it.
		this.dodgeChance += Mathf.Clamp01(1f - this.dodgeChance) * chance;
	}

	/// <summary>
	/// GetStat and SetStat read and write these flat values, and the int fields take truncated
	/// floats.
	/// </summary>
	public int attack;

	public int magic;

	public int defense;

	public int health;

	public int mana;

	public float critChance;

	public float critDamage;

	public int manaRegeneration;

	/// <summary>
	/// GetMultiplicator and SetMultiplicator reach these multipliers, and the AttackMagic case sets
	/// both attackMulti and magicMulti.
	/// </summary>
	public float attackMulti;

	public float magicMulti;

	public float defenseMulti;

	public float healthMulti;

	public float manaMulti;

	public float critChanceMulti;

	public float critDamageMulti;

	public float manaRegenerationMulti;

	public float dodgeChance;

	public float damageMultiplicator;

	public float damageReduction;

	public float wildMonsterDamageReduction;

	public float massAttackReduction;

	public float healMultiplicator;

	public float receiveHealMultiplicator;

	public float shieldMultiplicator;

	public float receiveShieldMultiplicator;

	public int actionCount;

	public float poisonMultiplicator;

	public float regenMultiplicator;

	public float burnMultiplicator;

	public float congealMultiplicator;

	public float shockMultiplicator;

	public float debuffMultiplicator;

	public float ExpMultiplicator;

	public float GoldMultiplicator;

	public float DifficultyRatingBonus;

	public float DefenseBypass;

	public float ChargeMultiplicator;

	public float BuffMultiplier;

	public float ElementalModifier;

	public float DebuffProbability;

	public float DamageReductionBypass;
}
