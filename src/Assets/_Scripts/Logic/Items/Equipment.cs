/*
 * Base class for wearable gear. It holds flat stat bonuses and adds them to a monster's stats,
 * scaled by skill multipliers and a caller-given multiplier. It also exposes combat hooks that
 * subclasses override. Upgrade tiers form a forward chain through UpgradesTo, and Initialize fills
 * the backward UpgradesFrom link on the next tier. Names, upgrade levels and type matching walk
 * these links. The tooltip lists every non-zero stat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class Equipment : BaseItem
{
	public Equipment UpgradesFrom { get; set; }

	public virtual bool CanEquip(Monster monster)
	{
		// When OnlyUnshifted is false any monster qualifies; otherwise only a monster whose Shift
		// is None.
		return !this.OnlyUnshifted || monster.Shift == EShift.None;
	}

	public override void Initialize()
	{
		// UpgradesFrom on a tier stays null until the tier below it has run Initialize. Until then
		// that tier shows no "+N" and reports upgrade level 0.
		if (this.UpgradesTo != null)
		{
			this.UpgradesTo.GetComponent<Equipment>().UpgradesFrom = this;
		}
	}

	public override string GetName()
	{
		// Example: a root named Sword gives its second tier "Sword+1" and its third "Sword+2". The
		// name comes from the root's localized Name plus the step count.
		if (this.UpgradesFrom != null)
		{
			return this.GetOriginalName() + "+" + this.GetUpgradeLevel();
		}
		return Utils.LocalizeString(this.Name, true);
	}

	public string GetOriginalName()
	{
		if (this.UpgradesFrom != null)
		{
			return this.UpgradesFrom.GetOriginalName();
		}
		return Utils.LocalizeString(this.Name, true);
	}

	public override string GetIcon()
	{
		return this.Icon;
	}

	public override string GetItemType()
	{
        if (Type == EquipmentType.Weapon)
        {
            return Utils.LOCA("Weapon", ELoca.UI);
        }
        return Utils.LOCA("Accessory", ELoca.UI);
	}

	public virtual int GetBuffStackCountIncrease(BuffManager.BuffType buffType)
	{
		// The default adds no extra buff stacks; EquipmentBuffStacks overrides this.
		return 0;
	}

	/// <summary>
	/// Reads CurrentStats, adds each bonus and assigns the result back. Integer stats become bonus
	/// × skill multiplier × multiplier, rounded: Attack 10 × 1.5 × 1 gives 15. Crit values are
	/// rounded to two decimals: CritChance 0.05 × 1.2 gives 6 after ×100, so 0.06.
	/// </summary>
	public void CalculateMonsterStats(Monster monster, float multiplier)
	{
		MonsterStats currentStats = monster.CurrentStats;
		currentStats.attack += Mathf.RoundToInt((float)this.Attack * monster.SkillManager.GetEquipmentStatMultiplier(this, EStat.Attack) * multiplier);
		currentStats.magic += Mathf.RoundToInt((float)this.Magic * monster.SkillManager.GetEquipmentStatMultiplier(this, EStat.Magic) * multiplier);
		currentStats.health += Mathf.RoundToInt((float)this.Health * monster.SkillManager.GetEquipmentStatMultiplier(this, EStat.Health) * multiplier);
		currentStats.mana += Mathf.RoundToInt((float)this.Mana * monster.SkillManager.GetEquipmentStatMultiplier(this, EStat.Mana) * multiplier);
		currentStats.defense += Mathf.RoundToInt((float)this.Defense * monster.SkillManager.GetEquipmentStatMultiplier(this, EStat.Defense) * multiplier);
		currentStats.critChance += (float)Mathf.RoundToInt(this.CritChance * monster.SkillManager.GetEquipmentStatMultiplier(this, EStat.CritChance) * multiplier * 100f) / 100f;
		currentStats.critDamage += (float)Mathf.RoundToInt(this.CritDamage * monster.SkillManager.GetEquipmentStatMultiplier(this, EStat.CritDamage) * multiplier * 100f) / 100f;
		currentStats.manaRegeneration += Mathf.RoundToInt((float)this.ManaRegeneration * monster.SkillManager.GetEquipmentStatMultiplier(this, EStat.Mana) * multiplier);
		// Damage and heal bonuses multiply rather than add. DamageBonus 0.1 at multiplier 1 scales
		// damageMultiplicator by 1.1, so two such items give 1.21.
		currentStats.damageMultiplicator *= 1f + this.DamageBonus * multiplier;
		currentStats.healMultiplicator *= 1f + this.HealBonus * multiplier;
		// Dodge chance is passed unscaled by either multiplier.
		currentStats.AddDodgeChance(this.DodgeChance);
		monster.CurrentStats = currentStats;
	}

	public virtual void CalculateEnemyStats(Monster monster)
	{
	}

	public virtual void OnCombatStart(Monster monster)
	{
	}

	public virtual void OnTurnStart(Monster monster)
	{
	}

	public virtual void OnReceiveBuff(Monster monster)
	{
	}

	public virtual void OnActionBuffStarted(ActionBuff action)
	{
	}

	public virtual void OnActionHealStarted(ActionHeal action)
	{
	}

	public virtual void OnActionShieldStarted(ActionShield action)
	{
	}

	public virtual void OnActionDamageStarted(ActionDamage action, float intensity)
	{
	}

	public virtual void OnCriticalHit(ActionDamage action, float multiplier)
	{
	}

	public virtual void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical)
	{
		// Only non-critical hits are boosted: NonCritDamage 0.2 turns a 100 hit into 120.
		if (this.NonCritDamage > 0f && !isCritical)
		{
			damage *= 1f + this.NonCritDamage;
		}
	}

	/// <summary>
	/// True for the same ID, or when either item's forward UpgradesTo chain reaches the other's ID.
	/// Any two tiers of one chain therefore match. Each UpgradesTo object must carry an Equipment
	/// component, and the chain must end in null or the loops never stop.
	/// </summary>
	public bool IsSameEquipmentType(Equipment other)
	{
		if (other.ID == this.ID)
		{
			return true;
		}
		for (GameObject upgrade = this.UpgradesTo; upgrade != null; upgrade = upgrade.GetComponent<Equipment>().UpgradesTo)
		{
			if (upgrade.GetComponent<Equipment>().ID == other.ID)
			{
				return true;
			}
		}
		for (GameObject otherUpgrade = other.UpgradesTo; otherUpgrade != null; otherUpgrade = otherUpgrade.GetComponent<Equipment>().UpgradesTo)
		{
			if (otherUpgrade.GetComponent<Equipment>().ID == this.ID)
			{
				return true;
			}
		}
		return false;
	}

	public int GetUpgradeLevel()
	{
		if (this.UpgradesFrom == null)
		{
			return 0;
		}
		// Counts the steps back to the root: a root is 0, its direct upgrade is 1.
		return this.UpgradesFrom.GetUpgradeLevel() + 1;
	}

	/// <summary>
	/// Most stats are joined on one line by single spaces, and Attack and Magic are left out for
	/// weapons. Dodge, the unshifted restriction and non-weapon heal bonuses start new lines, while
	/// a weapon's heal bonus follows a point character. Fractions are shown as percentages:
	/// CritChance 0.05 appears as 5%.
	/// </summary>
	public override string GetTooltip(int variation)
	{
		string text = string.Empty;
		if (this.Defense != 0)
		{
			text = this.AddValueToDescription(text, string.Concat(new string[]
			{
				Utils.LOCA("Defense", ELoca.UI),
                GameDefines.GetSpaceChar(),
				"+",
				GameDefines.FormatTextAsInfo(this.Defense.ToString(), false)
			}));
		}
		if (this.Attack != 0 && this.Type != EquipmentType.Weapon)
		{
			text = this.AddValueToDescription(text, string.Concat(new string[]
			{
                Utils.LOCA("Attack", ELoca.UI),
                GameDefines.GetSpaceChar(),
                "+",
                GameDefines.FormatTextAsInfo(this.Attack.ToString(), false)
			}));
		}
		if (this.Magic != 0 && this.Type != EquipmentType.Weapon)
		{
            text = AddValueToDescription(text, Utils.LOCA("Magic", ELoca.UI) + GameDefines.GetSpaceChar() + "+" + GameDefines.FormatTextAsInfo(this.Magic.ToString(), false));
		}
		if (this.Health != 0)
		{
            text = AddValueToDescription(text, Utils.LOCA("Health", ELoca.UI) + GameDefines.GetSpaceChar() + "+" + GameDefines.FormatTextAsInfo(this.Health.ToString(), false));
		}
		if (this.Mana != 0)
		{
            text = AddValueToDescription(text, Utils.LOCA("Mana", ELoca.UI) + GameDefines.GetSpaceChar() + "+" + GameDefines.FormatTextAsInfo(this.Mana.ToString(), false));
		}
		if (this.CritChance != 0)
		{
            text = AddValueToDescription(text, Utils.LOCA("Crit Chance", ELoca.UI) + GameDefines.GetSpaceChar() + "+" + GameDefines.FormatTextAsInfo(this.CritChance * 100f + "%", false));
		}
		if (this.CritDamage != 0)
		{
            text = AddValueToDescription(text, Utils.LOCA("Crit Damage", ELoca.UI) + GameDefines.GetSpaceChar() + "+" + GameDefines.FormatTextAsInfo(this.CritDamage * 100f + "%", false));
		}
		if (this.ManaRegeneration != 0)
		{
            text = AddValueToDescription(text, Utils.LOCA("Mana Regeneration", ELoca.UI) + GameDefines.GetSpaceChar() + "+" + GameDefines.FormatTextAsInfo(this.ManaRegeneration.ToString(), false));
		}
		if (this.DamageBonus != 0)
		{
			text = this.AddValueToDescription(text, string.Format(Utils.LOCA("Increases Damage by {0}", ELoca.UI), GameDefines.FormatTextAsInfo(this.DamageBonus * 100f + "%", false)));
		}
		if (this.DodgeChance != 0)
		{
			text = text + "\n" + string.Format(Utils.LOCA("Increases chance to dodge enemy hits by {0}.", ELoca.UI), GameDefines.FormatTextAsInfo(this.DodgeChance * 100f + "%", false));
		}
		if (this.HealBonus != 0)
		{
			if (this.Type != EquipmentType.Weapon)
			{
				text += "\n";
			}
			else
			{
                text = text + GameDefines.GetPointChar() + GameDefines.GetSpaceChar();
			}
			text += string.Format(Utils.LOCA("Healing skills (active and passive) increased by {0}", ELoca.UI), GameDefines.FormatTextAsInfo(this.HealBonus * 100f + "% ", false));
		}
		if (this.OnlyUnshifted)
		{
			text = text + "\n" + Utils.LOCA("Can only be equipped by unshifted Monsters.", ELoca.UI);
		}
		if (this.NonCritDamage > 0f)
		{
			text += string.Format(Utils.LOCA("Non critical damage increased by {0}", ELoca.UI), GameDefines.FormatTextAsInfo(this.NonCritDamage * 100f + "%", false));
		}
		return text;
	}

	private string AddValueToDescription(string resultString, string value)
	{
		// The space is only a separator, so the first entry has no leading space.
		if (resultString != string.Empty)
		{
			resultString += " ";
		}
		resultString += value;
		return resultString;
	}

	public Equipment.EquipmentType Type;

	public string Icon;

	public int Attack;

	public int Magic;

	public int Defense;

	public float CritChance;

	public float CritDamage;

	public int Health;

	public int Mana;

	public int ManaRegeneration;

	public float DamageBonus;

	public float NonCritDamage;

	public float HealBonus;

	public float DodgeChance;

	public bool Unique;

	public bool OnlyUnshifted;

	/// <summary>
	/// The next tier's object; it must carry an Equipment component for Initialize and
	/// IsSameEquipmentType.
	/// </summary>
	public GameObject UpgradesTo;

	public List<ItemQuantity> UpgradeMaterials;

	/// <summary>
	/// GetItemType reports Weapon as "Weapon" and every other value as "Accessory".
	/// </summary>
	public enum EquipmentType
	{
		Weapon,
		Armor,
		Headgear,
		Necklace,
		Ring,
		Misc
	}
}
