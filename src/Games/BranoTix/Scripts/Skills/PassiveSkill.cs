/*
 * Defines the base for passive skills: a large set of virtual combat hooks (stat calculation,
 * action start, hit, heal, shield, buff, debuff, upkeep, death) with neutral defaults, so a
 * subclass overrides only the events it reacts to. Getters default to values that leave a result
 * unchanged: 0 for additive bonuses and chances, 1 for multipliers, null for overlay lists, false
 * for flags and NoElement for elements. Hooks that take damage, heal or shield amounts by ref let
 * an override rewrite the number in place. GetTooltip builds the skill text from Description by
 * substituting the subclass's numeric field values. IsPreview lets overrides skip side effects for
 * actions whose object is not in a scene.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class PassiveSkill : BaseSkill
{
	/// <summary>
	/// Text passed through Utils.LocalizeString in GetTooltip, where numbered placeholders such as
	/// {0} or {0%} are filled from the skill's numeric fields.
	/// </summary>
	[TextArea(2, 5)]
	public string Description;

	/// <summary>
	/// When true, GetTooltip prefixes an Aura label, and several subclasses apply their
	/// start-of-combat effect to matching allies instead of only the owner.
	/// </summary>
	public bool IsAura;

	/// <summary>
	/// Only changes the tooltip label to "Unique Aura", and only when IsAura is also set.
	/// </summary>
	public bool IsUnique;

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Overlay getters default to null, meaning no extra buff, debuff or special buff to show;
	/// subclasses return a cached list or a newly created SpecialBuff.
	/// </summary>
	public virtual List<BuffManager.BuffType> GetOverlayBuffs()
	{
		return null;
	}

	public virtual List<BuffManager.DebuffType> GetOverlayDebuffs()
	{
		return null;
	}

	public virtual SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
	{
		return null;
	}

	public virtual void OnCalculateStats(Monster monster)
	{
	}

	public virtual void OnCalculateBaseStats(Monster monster)
	{
	}

	public virtual void OnCalculateStatsPostMultiplication(Monster monster, ECalculateStatsPass pass)
	{
	}

	public virtual void OnActionFinished(Monster monster, BaseAction action)
	{
	}

	public virtual void OnAllyActionFinished(Monster monster, BaseAction action)
	{
	}

	public virtual void OnCalculateEnemyStats(Monster enemy)
	{
	}

	/// <summary>
	/// Returns 0, a neutral value for an additive bonus.
	/// </summary>
	public virtual float GetBuffBonus(BuffManager.BuffType buffType)
	{
		return 0f;
	}

	public virtual void OnActionBuffStarted(ActionBuff action)
	{
	}

	public virtual void OnAllyActionBuffStarted(Monster monster, ActionBuff action)
	{
	}

	public virtual void OnActionDamageStarted(ActionDamage action)
	{
	}

	public virtual void OnAllyActionDamageStarted(Monster monster, ActionDamage action)
	{
	}

	public virtual void PostActionDamageStarted(ActionDamage action)
	{
	}

	public virtual void PostAllyActionDamageStarted(Monster monster, ActionDamage action)
	{
	}

	public virtual float GetCritChanceBonus(Monster target, ActionDamage action)
	{
		return 0f;
	}

	public virtual float GetCritChanceBonus(ActionHeal action)
	{
		return 0f;
	}

	public virtual bool IsActionHitUndodgeable(ActionDamage action)
	{
		return false;
	}

	public virtual float GetDodgeChance(Monster target, Monster attacker)
	{
		return 0f;
	}

	public virtual float GetAllyDodgeChance(Monster attacker)
	{
		return 0f;
	}

	public virtual void OnDodgeHit(Monster source, Monster monster)
	{
	}

	public virtual float GetAllyCritChanceBonus(Monster target, ActionDamage action)
	{
		return 0f;
	}

	/// <summary>
	/// Damage arrives by ref so an override can scale it in place; PassiveStatic, for example,
	/// multiplies it by 1.2 on non-critical hits.
	/// </summary>
	public virtual void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical, EProcType procType)
	{
	}

	public virtual void OnActionDamagePostHit(ActionDamage action, Monster target, float damage, bool isCritical)
	{
	}

	public virtual void OnAllyActionDamagePostHit(Monster monster, ActionDamage action, Monster target, float damage, bool isCritical)
	{
	}

	public virtual void OnAllyActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical, EProcType procType)
	{
	}

	public virtual void OnBeingHit(ActionDamage action, Monster target, Monster attacker, ref float damage)
	{
	}

	public virtual void OnAllyBeingHit(ActionDamage action, Monster target, Monster attacker, ref float damage)
	{
	}

	public virtual void AfterBeingAttacked(Monster target, Monster attacker)
	{
	}

	public virtual float GetRedirectAttackChance(Monster monster, Monster redirectTo, Monster target, Monster attacker)
	{
		return 0f;
	}

	public virtual void OnActionHealStarted(ActionHeal action)
	{
	}

	public virtual void PostActionHealStarted(ActionHeal action)
	{
	}

	public virtual void OnActionHealTarget(ActionHeal action, Monster target, ref float healAmount)
	{
	}

	/// <summary>
	/// The default never keeps a monster alive.
	/// </summary>
	public virtual bool PreventDeath(Monster monster)
	{
		return false;
	}

	public virtual void OnHealTarget(Monster caster, Monster target, float healAmount, bool isCritical)
	{
	}

	public virtual void OnHeal(Monster monster)
	{
	}

	public virtual void OnAllyHeal(Monster monster, Monster target, int healValue, bool isHealingLink)
	{
	}

	public virtual void OnManaRegenerated(Monster monster, int manaAmount)
	{
	}

	public virtual void OnAllyManaSpent(Monster monster, Monster ally, int manaAmount, int originalCost, bool triggerManaDonor)
	{
	}

	public virtual void OnReceiveShield(Monster monster, Monster source, int shieldAmount)
	{
	}

	public virtual void OnApplyShield(Monster source, Monster target, int shieldAmount)
	{
	}

	public virtual void OnActionShieldStarted(ActionShield action)
	{
	}

	public virtual void PostActionShieldStarted(ActionShield action)
	{
	}

	public virtual void OnActionShieldTarget(ActionShield action, Monster target, ref float shieldAmount)
	{
	}

	public virtual void OnApplyBuff(Monster initiator, Monster target, BuffManager.BuffType buffType, float intensity)
	{
	}

	public virtual void OnAllyApplyBuff(Monster initiator, Monster target, BuffManager.BuffType buffType, float intensity)
	{
	}

	public virtual void OnAllyRemoveBuff(ActionDamage action, Monster target, BuffManager.BuffType buff)
	{
	}

	public virtual void OnReceiveBuff(Monster target, BuffManager.BuffType buffType, BuffSourceChain source)
	{
	}

	public virtual void OnAllyReceiveBuff(Monster monster, Monster target, BuffManager.BuffType buffType, BuffSourceChain source)
	{
	}

	public virtual void OnReceiveSpecialBuff(Monster monster, BuffManager.ESpecialBuff specialBuff, int stacks, bool triggerEffects)
	{
	}

	public virtual void OnAllyReceiveSpecialBuff(Monster monster, Monster target, BuffManager.ESpecialBuff specialBuff, int stacks)
	{
	}

	public virtual void OnAllyConsumeCharges(Monster monster, Monster target, int chargesCount)
	{
	}

	public virtual void OnApplyDebuffToEnemy(Monster applier, BaseAction action, Monster target, BuffManager.DebuffType debuffType, float intensity)
	{
	}

	public virtual void OnAllyApplyDebuffToEnemy(Monster applier, BaseAction action, Monster target, BuffManager.DebuffType debuffType, float intensity)
	{
	}

	public virtual void OnCalculateTeamMonsterStats(Monster monster)
	{
	}

	public virtual void OnCombatStart(Monster monster, bool isBackup)
	{
	}

	public virtual void OnAllyCombatStart(Monster source, Monster monster, bool isBackup)
	{
	}

	public virtual void OnMonsterUpkeep(Monster monster)
	{
	}

	public virtual void OnTriggerBurnDamage(Monster monster, Monster enemy, int damage, float intensity)
	{
	}

	public virtual void OnTriggerPoisonDamage(Monster monster, Monster enemy, int damage, float intensity)
	{
	}

	public virtual void OnTriggerCongealDamage(Monster monster, Monster enemy, int damage, float intensity)
	{
	}

	public virtual void OnTriggerShockDamage(Monster attacker, Monster target, float intensity)
	{
	}

	public virtual float AllyGetShockBonusDamage()
	{
		return 0f;
	}

	public virtual void OnEnemyDeath(Monster monster, Monster enemy)
	{
	}

	public virtual int GetAdditionalDebuffStackCountIncrease(Monster monster, Monster source, BuffManager.DebuffType type)
	{
		return 0;
	}

	public virtual int GetAdditionalBuffStackCountIncrease(Monster monster, Monster source, BuffManager.BuffType type)
	{
		return 0;
	}

	public virtual float GetAllyManaModifier(BaseAction action, Monster monster, Monster target)
	{
		return 0f;
	}

	public virtual float GetManaModifier(BaseAction action, Monster monster)
	{
		return 0f;
	}

	/// <summary>
	/// Multiplier getters return 1 so that, unless overridden, the value they scale stays
	/// unchanged.
	/// </summary>
	public virtual float GetEquipmentStatMultiplier(Monster monster, Equipment equipment, EStat stat)
	{
		return 1f;
	}

	public virtual float GetEnemyBleedMultiplier()
	{
		return 1f;
	}

	public virtual void OnEnemyBleed(Monster monster, Monster enemy, int damage)
	{
	}

	public virtual float GetElementalModifier(Monster monster, EElement element, EElement type, EElement ignoresResistance)
	{
		return 0f;
	}

	public virtual float GetEnemyElementalModifier(Monster monster, Monster enemy, EElement element, EElement type)
	{
		return 0f;
	}

	/// <summary>
	/// NoElement means no element is ignored; PassiveShiftNeutralElement overrides this.
	/// </summary>
	public virtual EElement GetIgnoreElement(ActionDamage action)
	{
		return EElement.NoElement;
	}

	public virtual float GetGoldIncrease()
	{
		return 0f;
	}

	public virtual float GetPotionMultiplier()
	{
		return 1f;
	}

	public virtual GameObject GetDefaultAttackReplacement()
	{
		return null;
	}

	/// <summary>
	/// When an override returns true, GetTooltip strips signs from substituted values, e.g. -0.1
	/// shows as 0.1 in {n} and as 10 in {n%}.
	/// </summary>
	public virtual bool DisplayAbsoluteValueInDescription()
	{
		return false;
	}

	public virtual void OnAllyRevive(Monster monster, Monster revivedMonster, ActionRevive reviveAction)
	{
	}

	public virtual void OnAllyRegenerationTrigger(Monster monster, float intensity)
	{
	}

	/// <summary>
	/// Localizes Description, replaces numeric placeholders with this instance's field values,
	/// applies text highlights, then prepends an aura label if IsAura is set.
	/// </summary>
	public override string GetTooltip(Monster monster)
	{
		// Static fields are included along with instance fields, and only public ones are read.
		BindingFlags bindingAttr = BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance;
		FieldInfo[] fields = base.GetType().GetFields(bindingAttr);
		// Counts only int and float fields, so {n} refers to the nth numeric field in the order
		// GetFields returns them; fields of other types do not advance the index.
		int fieldIndex = 0;
		string text = Utils.LocalizeString(this.Description, true);
		foreach (FieldInfo fieldInfo in fields)
		{
			if (fieldInfo.FieldType == typeof(float) || fieldInfo.FieldType == typeof(int))
			{
				string oldValue = "{" + fieldIndex + "}";
				if (text.Contains(oldValue))
				{
					// Int fields are converted to float so both types share one formatting path.
					float fieldValue = (fieldInfo.FieldType == typeof(float)) ? ((float)fieldInfo.GetValue(this)) : ((float)((int)fieldInfo.GetValue(this)));
					if (this.DisplayAbsoluteValueInDescription())
					{
						fieldValue = Math.Abs(fieldValue);
					}
					// The braces are kept around the substituted value, so ReplaceTextHighlights
					// later still sees them.
					text = text.Replace(oldValue, "{" + fieldValue + "}");
				}
				// The percent form is filled only for float fields; an int field still uses up its
				// index, but its {n%} is left in the text.
				string oldPercentValue = "{" + fieldIndex + "%}";
				if (text.Contains(oldPercentValue) && fieldInfo.FieldType == typeof(float))
				{
					// Example: a value of 0.15 becomes "{15%}".
					float percentValue = (float)fieldInfo.GetValue(this) * 100f;
					if (this.DisplayAbsoluteValueInDescription())
					{
						percentValue = Math.Abs(percentValue);
					}
					// Formatted with Utils.GetCultureInfo, while the plain {n} form above uses the
					// float's default string conversion.
					text = text.Replace(oldPercentValue, "{" + percentValue.ToString(Utils.GetCultureInfo()) + "%}");
				}
				fieldIndex++;
			}
		}
		// Runs after every placeholder has been filled, and before the aura label is added, so the
		// label is not processed by it.
		text = GameDefines.ReplaceTextHighlights(text, false);
		if (this.IsAura)
		{
			if (this.IsUnique)
			{
				text = GameDefines.FormatTextAsAura(Utils.LOCA("Unique Aura", ELoca.UI) + ":" + GameDefines.GetSpaceChar()) + text;
			}
			else
			{
				text = GameDefines.FormatTextAsAura(Utils.LOCA("Aura", ELoca.UI) + ":" + GameDefines.GetSpaceChar()) + text;
			}
		}
		return text;
	}

	/// <summary>
	/// True when the action's GameObject has no scene name, as for an object that is not part of a
	/// loaded scene; several overrides use this to skip real effects.
	/// </summary>
	public bool IsPreview(BaseAction action)
	{
		return action.gameObject.scene.name == null;
	}
}
