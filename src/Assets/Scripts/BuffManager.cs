/*
 * Tracks the stacked buffs and debuffs on one monster in combat, plus a list of special buff
 * objects, and turns them into stat changes, extra hits and start-of-turn effects. Plain buffs and
 * debuffs are stack counters per type, indexed by enum value. Special buffs are SpecialBuff
 * instances kept in SpecialBuffs, and most of their work happens in callbacks this class forwards
 * to them. Adding or removing any of them recalculates the owning monster's stats and raises a
 * change delegate. Stack caps come from equipment, from the skills of living allies or opponents,
 * and from mastery entries that grant one extra slot per type and source. Awake must run before
 * any other member, since it allocates the arrays and finds the Monster.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuffManager : MonoBehaviour
{
	/// <summary>
	/// Members before Random index CurrentBuffs. Random is a request to pick a type and must never
	/// be used as an index, which is why BuffTypeCount is nine.
	/// </summary>
	public enum BuffType
	{
		Might,
		Sorcery,
		Glory,
		Sidekick,
		Channel,
		Regeneration,
		Agility,
		SpellShield,
		Barrier,
		Random
	}

	/// <summary>
	/// As with BuffType, Random sits past the counted members, so DebuffTypeCount covers Weakness
	/// through ArmorBreak only.
	/// </summary>
	public enum DebuffType
	{
		Weakness,
		Shock,
		Poison,
		Chill,
		Burn,
		ArmorBreak,
		Random
	}

	/// <summary>
	/// Kinds of SpecialBuff, each mapped to its class by CreateSpecialBuff. AddSpecialBuff keeps
	/// one entry per kind, but the elemental Resistance and Weakness methods insert a new entry on
	/// every call.
	/// </summary>
	public enum ESpecialBuff
	{
		Infinity,
		Champion,
		Charge,
		Bleed,
		Weakness,
		Resistance,
		Wound,
		Age,
		Blind,
		Tether,
		Redirect,
		PowerFocus
	}

	public delegate void BuffStateChangedFunction(BuffType buffType);

	public delegate void DebuffStateChangedFunction(DebuffType buffType);

	public delegate void SpecialBuffStateChanged();

	public delegate void SpecialBuffRemoved(ESpecialBuff specialBuff);

	public delegate void BuffsCleared();

	/// <summary>
	/// Must equal the number of BuffType members before Random. The CurrentBuffs array size and
	/// every loop over buffs use it, so adding a type means changing this value too.
	/// </summary>
	public static readonly int BuffTypeCount = 9;

	/// <summary>
	/// Must equal the number of DebuffType members before Random, for the same reason as
	/// BuffTypeCount.
	/// </summary>
	public static readonly int DebuffTypeCount = 6;

	/// <summary>
	/// OnBuffAdded, OnDebuffAdded, OnBuffRemoved, OnDebuffRemoved and OnBuffsCleared are checked
	/// for null before being raised, so they may stay unassigned.
	/// </summary>
	public BuffStateChangedFunction OnBuffAdded;

	public DebuffStateChangedFunction OnDebuffAdded;

	public BuffStateChangedFunction OnBuffRemoved;

	public DebuffStateChangedFunction OnDebuffRemoved;

	/// <summary>
	/// The special buff add and remove methods invoke this without a null check, so a subscriber
	/// must be attached before any of them run.
	/// </summary>
	public SpecialBuffStateChanged OnSpecialBuffsChanged;

	/// <summary>
	/// Raised only when RemoveSpecialBuff is asked to show the removal, as
	/// RemoveNegativeSpecialBuff does. It is also invoked without a null check.
	/// </summary>
	public SpecialBuffRemoved OnSpecialBuffRemovedVisual;

	public BuffsCleared OnBuffsCleared;

	/// <summary>
	/// Stack count per BuffType, indexed by the enum value. Counts never drop below zero, because
	/// RemoveBuff clamps.
	/// </summary>
	private int[] CurrentBuffs;

	/// <summary>
	/// Stack count per DebuffType. RemoveDebuff only decrements a positive count.
	/// </summary>
	private int[] CurrentDebuffs;

	private Monster monster;

	/// <summary>
	/// This counter and the three below number the ticks of each effect within one upkeep. The
	/// first tick is full strength and later ones are halved, and TriggerUpkeepEffects resets all
	/// four.
	/// </summary>
	private int poisonTriggerCounter;

	private int burnTriggerCounter;

	private int congealTriggerCounter;

	private int regenTriggerCounter;

	/// <summary>
	/// One entry per stack that a mastery slot granted. Entries with a null monster come from
	/// AddBuff calls that skipped the cap.
	/// </summary>
	private List<BuffMasteryEntry> buffMasteryEntries = new List<BuffMasteryEntry>();

	private List<DebuffMasteryEntry> debuffMasteryEntries = new List<DebuffMasteryEntry>();

	/// <summary>
	/// Reset to zero after every finished action in OnActionFinished. Other classes set it.
	/// </summary>
	public int ChargeStackAtStartOfAction { get; set; }

	public List<SpecialBuff> SpecialBuffs { get; protected set; }

	/// <summary>
	/// Pairs a buff type with the monster that used its mastery slot on it. A null monster marks a
	/// stack added without a slot check.
	/// </summary>
	private struct BuffMasteryEntry
	{
		public BuffType BuffType;

		public Monster ApplyingMonster;
	}

	private struct DebuffMasteryEntry
	{
		public DebuffType DebuffType;

		public Monster ApplyingMonster;
	}

	/// <summary>
	/// Allocates the counters and the special buff list, and caches the Monster on the same
	/// GameObject. Every other method depends on these.
	/// </summary>
	private void Awake()
	{
		CurrentBuffs = new int[BuffTypeCount];
		CurrentDebuffs = new int[DebuffTypeCount];
		SpecialBuffs = new List<SpecialBuff>();
		monster = GetComponent<Monster>();
	}

	/// <summary>
	/// Zeroes the plain buff and debuff counts only. Unlike RemoveAllBuffs, special buffs and
	/// mastery entries survive, and no stats recalculation or event follows.
	/// </summary>
	public void CombatStart()
	{
		for (int i = 0; i < CurrentBuffs.Length; i++)
		{
			CurrentBuffs[i] = 0;
		}
		for (int j = 0; j < CurrentDebuffs.Length; j++)
		{
			CurrentDebuffs[j] = 0;
		}
	}

	/// <summary>
	/// True when the given monster has already spent its mastery slot on this type.
	/// </summary>
	private bool HasBuffMasteryEntry(BuffType buffType, Monster monster)
	{
		foreach (BuffMasteryEntry buffMasteryEntry in buffMasteryEntries)
		{
			if (buffMasteryEntry.ApplyingMonster == monster && buffMasteryEntry.BuffType == buffType)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts entries for this type made by any monster other than the given one, null entries
	/// included, and each one raises the cap in GetBuffMaxStackCount by one. Example: one entry by
	/// another source plus one null entry give 2.
	/// </summary>
	private int GetBuffMasteryStackIncrease(BuffType buffType, Monster monster)
	{
		int stackIncrease = 0;
		foreach (BuffMasteryEntry buffMasteryEntry in buffMasteryEntries)
		{
			if (buffMasteryEntry.ApplyingMonster != monster && buffMasteryEntry.BuffType == buffType)
			{
				stackIncrease++;
			}
		}
		return stackIncrease;
	}

	private void AddBuffMasteryEntry(BuffType buffType, Monster monster)
	{
		BuffMasteryEntry item = default(BuffMasteryEntry);
		item.BuffType = buffType;
		item.ApplyingMonster = monster;
		buffMasteryEntries.Add(item);
	}

	/// <summary>
	/// Removes the first entry of this type, whichever monster made it. The break limits each
	/// removed stack to freeing a single entry.
	/// </summary>
	private void RemoveBuffMasteryEntry(BuffType buffType)
	{
		for (int i = 0; i < buffMasteryEntries.Count; i++)
		{
			if (buffMasteryEntries[i].BuffType == buffType)
			{
				buffMasteryEntries.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Debuff counterparts of the buff mastery helpers, with the same matching rules.
	/// </summary>
	private bool HasDebuffMasteryEntry(DebuffType debuffType, Monster monster)
	{
		foreach (DebuffMasteryEntry debuffMasteryEntry in debuffMasteryEntries)
		{
			if (debuffMasteryEntry.ApplyingMonster == monster && debuffMasteryEntry.DebuffType == debuffType)
			{
				return true;
			}
		}
		return false;
	}

	private int GetDebuffMasteryStackIncrease(DebuffType debuffType, Monster monster)
	{
		int stackIncrease = 0;
		foreach (DebuffMasteryEntry debuffMasteryEntry in debuffMasteryEntries)
		{
			if (debuffMasteryEntry.ApplyingMonster != monster && debuffMasteryEntry.DebuffType == debuffType)
			{
				stackIncrease++;
			}
		}
		return stackIncrease;
	}

	private void AddDebuffMasteryEntry(DebuffType debuffType, Monster monster)
	{
		DebuffMasteryEntry item = default(DebuffMasteryEntry);
		item.DebuffType = debuffType;
		item.ApplyingMonster = monster;
		debuffMasteryEntries.Add(item);
	}

	private void RemoveDebuffMasteryEntry(DebuffType debuffType)
	{
		for (int i = 0; i < debuffMasteryEntries.Count; i++)
		{
			if (debuffMasteryEntries[i].DebuffType == debuffType)
			{
				debuffMasteryEntries.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// On first application, creates the entry with the given stacks; otherwise adds the stacks to
	/// the first existing entry of this kind. The skill manager hears the stacks added by this
	/// call, not the total, and stats are recalculated before listeners are told.
	/// </summary>
	public SpecialBuff AddSpecialBuff(ESpecialBuff buff, int stacks = 1, bool triggerEffects = true)
	{
		SpecialBuff specialBuff = GetSpecialBuff(buff);
		if (specialBuff == null)
		{
			specialBuff = CreateSpecialBuff(buff);
			specialBuff.Stacks = stacks;
			specialBuff.BuffType = buff;
			SpecialBuffs.Add(specialBuff);
		}
		else
		{
			specialBuff.Stacks += stacks;
		}
		monster.SkillManager.OnReceiveSpecialBuff(buff, stacks, triggerEffects);
		monster.CalculateCurrentStats();
		OnSpecialBuffsChanged();
		return specialBuff;
	}

	/// <summary>
	/// Always inserts a new entry rather than stacking, at index 1, so the list must already hold
	/// at least one element or List.Insert throws. Unlike AddSpecialBuff, this does not notify the
	/// skill manager or recalculate stats.
	/// </summary>
	public void AddElementalResistance(EElement element)
	{
		SpecialBuff specialBuff = CreateSpecialBuff(ESpecialBuff.Resistance);
		specialBuff.BuffType = ESpecialBuff.Resistance;
		((ResistanceBuff)specialBuff).Resistance = element;
		SpecialBuffs.Insert(1, specialBuff);
		OnSpecialBuffsChanged();
	}

	/// <summary>
	/// Inserted at the front, so it comes first in lookups and iteration. No stats recalculation
	/// follows.
	/// </summary>
	public void AddElementalWeakness(EElement element)
	{
		SpecialBuff specialBuff = CreateSpecialBuff(ESpecialBuff.Weakness);
		specialBuff.BuffType = ESpecialBuff.Weakness;
		((WeaknessBuff)specialBuff).Weakness = element;
		SpecialBuffs.Insert(0, specialBuff);
		OnSpecialBuffsChanged();
	}

	/// <summary>
	/// Returns a fresh instance for the kind, or null for a value outside the enum. Callers set
	/// BuffType and Stacks themselves.
	/// </summary>
	public static SpecialBuff CreateSpecialBuff(ESpecialBuff buff)
	{
		switch (buff)
		{
		case ESpecialBuff.Infinity:
			return new InfinityBuff();
		case ESpecialBuff.Champion:
			return new ChampionBuff();
		case ESpecialBuff.Charge:
			return new ChargeBuff();
		case ESpecialBuff.Bleed:
			return new BleedBuff();
		case ESpecialBuff.Resistance:
			return new ResistanceBuff();
		case ESpecialBuff.Weakness:
			return new WeaknessBuff();
		case ESpecialBuff.Wound:
			return new WoundBuff();
		case ESpecialBuff.Age:
			return new AgeBuff();
		case ESpecialBuff.Blind:
			return new BlindBuff();
		case ESpecialBuff.Tether:
			return new TetherBuff();
		case ESpecialBuff.Redirect:
			return new RedirectBuff();
		case ESpecialBuff.PowerFocus:
			return new PowerFocusBuff();
		default:
			return null;
		}
	}

	/// <summary>
	/// Picks one negative special buff at random: each candidate gets a roll and the highest is
	/// kept. The starting value of -1 ensures the first candidate is always taken. One stack of the
	/// pick is removed with the removal visual, and with no negative buffs nothing happens.
	/// </summary>
	public void RemoveNegativeSpecialBuff()
	{
		SpecialBuff specialBuff = null;
		float highestRoll = -1f;
		foreach (SpecialBuff candidateBuff in SpecialBuffs)
		{
			if (!candidateBuff.IsNegative)
			{
				continue;
			}
			float value = UnityEngine.Random.Range(0f, 1f);
			if (value >= highestRoll)
			{
				specialBuff = candidateBuff;
				highestRoll = value;
			}
		}
		if (specialBuff != null)
		{
			RemoveSpecialBuff(specialBuff.BuffType, 1, true);
		}
	}

	/// <summary>
	/// A stacks value of zero removes the whole entry; otherwise that many stacks go, and the entry
	/// is dropped once it reaches zero or less. Example: 3 stacks minus 1 leaves 2, while 1 minus 1
	/// removes it. Only the first matching entry is touched, and stats are recalculated and
	/// listeners told even when nothing matched.
	/// </summary>
	public void RemoveSpecialBuff(ESpecialBuff buff, int stacks = 0, bool showRemoveVisual = false)
	{
		foreach (SpecialBuff specialBuff in SpecialBuffs)
		{
			if (specialBuff.BuffType == buff)
			{
				if (stacks == 0)
				{
					// The break after each Remove is required, because changing a List while
					// foreach enumerates it throws on the next step.
					SpecialBuffs.Remove(specialBuff);
					break;
				}
				specialBuff.Stacks -= stacks;
				if (specialBuff.Stacks > 0)
				{
					break;
				}
				SpecialBuffs.Remove(specialBuff);
				break;
			}
		}
		monster.CalculateCurrentStats();
		if (showRemoveVisual)
		{
			OnSpecialBuffRemovedVisual(buff);
		}
		OnSpecialBuffsChanged();
	}

	public SpecialBuff GetSpecialBuff(ESpecialBuff buff)
	{
		foreach (SpecialBuff specialBuff in SpecialBuffs)
		{
			if (specialBuff.BuffType == buff)
			{
				return specialBuff;
			}
		}
		return null;
	}

	/// <summary>
	/// Zero when the kind is absent.
	/// </summary>
	public int GetSpecialBuffStacks(ESpecialBuff buff)
	{
		SpecialBuff specialBuff = GetSpecialBuff(buff);
		if (specialBuff != null)
		{
			return specialBuff.Stacks;
		}
		return 0;
	}

	/// <summary>
	/// Rolls once per counted buff type and keeps the highest roll, so each of the nine types is
	/// equally likely, with no cap check. AddBuff then receives dontConsumeSlot, which bypasses the
	/// cap. The starting Sidekick is kept only if every roll is zero.
	/// </summary>
	public void AddRandomPandoraBuff(Monster source)
	{
		BuffType type = BuffType.Sidekick;
		float highestRoll = 0f;
		for (int i = 0; i < BuffTypeCount; i++)
		{
			float roll = UnityEngine.Random.Range(0f, 1f);
			if (roll > highestRoll)
			{
				highestRoll = roll;
				type = (BuffType)i;
			}
		}
		AddBuff(new BuffSourceChain(source), type, true);
	}

	/// <summary>
	/// Same draw, restricted to the types the source can still apply. If none qualifies, the type
	/// stays Sidekick, and AddBuff's own cap check then rejects it.
	/// </summary>
	public void AddRandomBuff(BuffSourceChain source)
	{
		BuffType type = BuffType.Sidekick;
		float highestRoll = 0f;
		for (int i = 0; i < BuffTypeCount; i++)
		{
			if (CanApplyBuff((BuffType)i, source.Source))
			{
				float roll = UnityEngine.Random.Range(0f, 1f);
				if (roll > highestRoll)
				{
					highestRoll = roll;
					type = (BuffType)i;
				}
			}
		}
		AddBuff(source, type);
	}

	/// <summary>
	/// The starting roll of -1 marks that nothing eligible was found, and in that case no debuff is
	/// added. action is passed through to AddDebuff.
	/// </summary>
	public void AddRandomDebuff(Monster source, BaseAction action = null)
	{
		DebuffType type = DebuffType.Weakness;
		float highestRoll = -1f;
		for (int i = 0; i < DebuffTypeCount; i++)
		{
			if (CanApplyDebuff((DebuffType)i, source))
			{
				float roll = UnityEngine.Random.Range(0f, 1f);
				if (roll > highestRoll)
				{
					highestRoll = roll;
					type = (DebuffType)i;
				}
			}
		}
		if (highestRoll >= 0f)
		{
			AddDebuff(source, type, action);
		}
	}

	/// <summary>
	/// Picks at random among debuff types with at least one stack and removes a single stack. Does
	/// nothing when there are none.
	/// </summary>
	public void RemoveRandomDebuff()
	{
		DebuffType type = DebuffType.Weakness;
		float highestRoll = -1f;
		for (int i = 0; i < CurrentDebuffs.Length; i++)
		{
			if (CurrentDebuffs[i] > 0)
			{
				float roll = UnityEngine.Random.Range(0f, 1f);
				if (roll > highestRoll)
				{
					highestRoll = roll;
					type = (DebuffType)i;
				}
			}
		}
		if (highestRoll >= 0f)
		{
			RemoveDebuff(type);
		}
	}

	/// <summary>
	/// Same draw over the buffs present: removes one stack and tells the action's caster which buff
	/// it stripped. With no buffs present nothing changes and Might is returned, so the result
	/// alone does not tell that case apart from a Might removal.
	/// </summary>
	public BuffType RemoveRandomBuff(ActionDamage action)
	{
		BuffType result = BuffType.Might;
		float highestRoll = -1f;
		for (int i = 0; i < CurrentBuffs.Length; i++)
		{
			if (CurrentBuffs[i] > 0)
			{
				float roll = UnityEngine.Random.Range(0f, 1f);
				if (roll > highestRoll)
				{
					highestRoll = roll;
					result = (BuffType)i;
				}
			}
		}
		if (highestRoll >= 0f)
		{
			RemoveBuff(result);
			action.Action.Caster.SkillManager.OnRemoveBuff(action, monster, result);
		}
		return result;
	}

	/// <summary>
	/// Adds one stack of the type, and Random goes through AddRandomBuff, which calls back here
	/// with a concrete type. The two passives swap Sorcery to Might or Might to Sorcery, but only
	/// when the swapped type can still be applied. With dontConsumeSlot the cap check is skipped
	/// and a null mastery entry is recorded, which raises the cap for every real source by one.
	/// </summary>
	public void AddBuff(BuffSourceChain source, BuffType type, bool dontConsumeSlot = false)
	{
		if (monster.IsDead())
		{
			return;
		}
		if (type == BuffType.Random)
		{
			AddRandomBuff(source);
			return;
		}
		if (type == BuffType.Sorcery && monster.SkillManager.HasPassiveSkill(typeof(PassiveBrawnOverBrains)) && CanApplyBuff(BuffType.Might, source.Source))
		{
			type = BuffType.Might;
		}
		else if (type == BuffType.Might && monster.SkillManager.HasPassiveSkill(typeof(PassiveBrainsOverBrawn)) && CanApplyBuff(BuffType.Sorcery, source.Source))
		{
			type = BuffType.Sorcery;
		}
		if (!dontConsumeSlot && !CanApplyBuff(type, source.Source))
		{
			return;
		}
		// The increment comes before the mastery entry is recorded. HasBuffMasterySlot looks only
		// at the entry list, so this order does not change its answer.
		CurrentBuffs[(int)type]++;
		if (dontConsumeSlot)
		{
			AddBuffMasteryEntry(type, null);
		}
		else if (HasBuffMasterySlot(type, source.Source))
		{
			AddBuffMasteryEntry(type, source.Source);
		}
		// The applying source's skills get weight 1 for the first stack of this type and 0.5 for
		// any further one.
		source.Source.SkillManager.OnApplyBuff(monster, type, (CurrentBuffs[(int)type] != 1) ? 0.5f : 1f);
		monster.Equipment.OnReceiveBuff();
		monster.SkillManager.OnReceiveBuff(type, source);
		monster.CalculateCurrentStats();
		if (OnBuffAdded != null)
		{
			OnBuffAdded(type);
		}
	}

	/// <summary>
	/// True as soon as any counted type passes CanApplyBuff for this source.
	/// </summary>
	public bool CanApplyAnyBuff(Monster source)
	{
		for (int i = 0; i < BuffTypeCount; i++)
		{
			if (CanApplyBuff((BuffType)i, source))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A free mastery slot allows a stack beyond the cap. Example: the cap is 1 and one Might stack
	/// is present, but the source has the mastery passive and no entry for Might yet, so the check
	/// passes.
	/// </summary>
	public bool CanApplyBuff(BuffType type, Monster source)
	{
		return HasBuffMasterySlot(type, source) || CurrentBuffs[(int)type] < GetBuffMaxStackCount(type, source);
	}

	private bool HasBuffMasterySlot(BuffType type, Monster source)
	{
		return source.SkillManager.HasPassiveSkill(typeof(PassiveBuffMastery)) && !HasBuffMasteryEntry(type, source);
	}

	/// <summary>
	/// Base cap of 1, plus equipment increases, plus each living ally's skill bonus for this
	/// source, plus one per mastery entry for this type from other sources. Allies come from
	/// CombatController, so an active controller instance is needed.
	/// </summary>
	public int GetBuffMaxStackCount(BuffType type, Monster source)
	{
		int maxStacks = 1;
		maxStacks += monster.Equipment.GetBuffStackCountIncrease(type);
		foreach (Monster alliedMonster in CombatController.Instance.GetAlliedMonsters(monster))
		{
			if (!alliedMonster.IsDead())
			{
				maxStacks += alliedMonster.SkillManager.GetAdditionalBuffStackCount(type, source);
			}
		}
		maxStacks += GetBuffMasteryStackIncrease(type, source);
		return maxStacks;
	}

	public bool CanApplyAnyDebuff(Monster source)
	{
		for (int i = 0; i < DebuffTypeCount; i++)
		{
			if (CanApplyDebuff((DebuffType)i, source))
			{
				return true;
			}
		}
		return false;
	}

	public bool CanApplyDebuff(DebuffType type, Monster source)
	{
		return HasDebuffMasterySlot(type, source) || CurrentDebuffs[(int)type] < GetDebuffMaxStackCount(type, source);
	}

	private bool HasDebuffMasterySlot(DebuffType type, Monster source)
	{
		return source.SkillManager.HasPassiveSkill(typeof(PassiveDebuffMastery)) && !HasDebuffMasteryEntry(type, source);
	}

	/// <summary>
	/// Like GetBuffMaxStackCount, except the bonuses come from the skills of living opposing
	/// monsters and there is no equipment term.
	/// </summary>
	public int GetDebuffMaxStackCount(DebuffType type, Monster source)
	{
		int maxStacks = 1;
		foreach (Monster oppositeMonster in CombatController.Instance.GetOppositeMonsters(monster))
		{
			if (!oppositeMonster.IsDead())
			{
				maxStacks += oppositeMonster.SkillManager.GetAdditionalDebuffStackCount(type, source);
			}
		}
		maxStacks += GetDebuffMasteryStackIncrease(type, source);
		return maxStacks;
	}

	/// <summary>
	/// Random goes through AddRandomDebuff, which calls back here with a concrete type. Dead
	/// targets and full stacks are rejected before anything changes. After the count rises, the
	/// source's skills react, and UniqueTrigger is cleared unless this is a recursive call. Mastery
	/// is then recorded, stats are recalculated, and a floating label with the debuff's name and
	/// colour is shown.
	/// </summary>
	public void AddDebuff(Monster source, DebuffType type, BaseAction action = null, bool recursiveCall = false)
	{
		if (type == DebuffType.Random)
		{
			AddRandomDebuff(source, action);
		}
		else
		{
			if (monster.IsDead() || !CanApplyDebuff(type, source))
			{
				return;
			}
			CurrentDebuffs[(int)type]++;
			source.SkillManager.OnApplyDebuffToEnemy(source, action, monster, type, (CurrentDebuffs[(int)type] != 1) ? 0.5f : 1f);
			if (!recursiveCall)
			{
				CombatController.Instance.UniqueTrigger.Clear();
			}
			if (HasDebuffMasterySlot(type, source))
			{
				AddDebuffMasteryEntry(type, source);
			}
			monster.CalculateCurrentStats();
			GameObject obj = UnityEngine.Object.Instantiate(Prefabs.Instance.DamageNormal);
			obj.GetComponent<DamageNumber>().InitText(GetDebuffName(type), -monster.Direction, GetDebuffColor(type), false, DamageNumber.IndicatorType.Neutral);
			obj.transform.position = monster.GetCenterPosition() + new Vector3(0f, 16f, -50f);
			// Chill drains mana on application: 10 percent of max mana for the first stack, 5
			// percent for later ones, scaled by the debuff damage multiplier. Example: MaxMana 200
			// with multiplier 1 gives -20 for the first stack and -10 for the second.
			if (type == DebuffType.Chill)
			{
				float manaLossFraction = ((CurrentDebuffs[(int)type] <= 1) ? 0.1f : 0.05f);
				monster.ModifyMana(-Mathf.RoundToInt(manaLossFraction * (float)monster.MaxMana * monster.SkillManager.GetDamageMultiplier(EElement.Debuff, EElement.Debuff, EElement.NoElement)));
			}
			if (OnDebuffAdded != null)
			{
				OnDebuffAdded(type);
			}
		}
	}

	/// <summary>
	/// Clamps at zero, but still removes a mastery entry of this type and raises OnBuffRemoved even
	/// when no stack was present.
	/// </summary>
	public void RemoveBuff(BuffType type)
	{
		CurrentBuffs[(int)type] = Mathf.Max(0, CurrentBuffs[(int)type] - 1);
		monster.CalculateCurrentStats();
		RemoveBuffMasteryEntry(type);
		if (OnBuffRemoved != null)
		{
			OnBuffRemoved(type);
		}
	}

	/// <summary>
	/// Does nothing when no stack is present, so events fire only for a real removal.
	/// </summary>
	public void RemoveDebuff(DebuffType type)
	{
		if (HasDebuff(type))
		{
			CurrentDebuffs[(int)type]--;
			monster.CalculateCurrentStats();
			RemoveDebuffMasteryEntry(type);
			if (OnDebuffRemoved != null)
			{
				OnDebuffRemoved(type);
			}
		}
	}

	/// <summary>
	/// A full reset, unlike CombatStart: special buffs and both mastery lists are cleared too, then
	/// stats are recalculated and OnBuffsCleared is raised.
	/// </summary>
	public void RemoveAllBuffs()
	{
		for (int i = 0; i < BuffTypeCount; i++)
		{
			CurrentBuffs[i] = 0;
		}
		for (int j = 0; j < DebuffTypeCount; j++)
		{
			CurrentDebuffs[j] = 0;
		}
		SpecialBuffs.Clear();
		buffMasteryEntries.Clear();
		debuffMasteryEntries.Clear();
		monster.CalculateCurrentStats();
		if (OnBuffsCleared != null)
		{
			OnBuffsCleared();
		}
	}

	public bool HasBuff(BuffType type)
	{
		return CurrentBuffs[(int)type] > 0;
	}

	/// <summary>
	/// Returns 0 when no stack is present. Otherwise adds the skill bonus to b and scales it by the
	/// stats' BuffMultiplier. The stacks are then combined either multiplicatively, as 1 - (1 -
	/// b)(1 - b/2)^(n-1), or by scaling b linearly with GetBuffStrength. Example with b 0.2 and 3
	/// stacks: multiplicative gives 1 - 0.8 × 0.81 = 0.352, linear gives 0.2 × 2.0 = 0.4.
	/// </summary>
	public float GetBuffMultiplier(float baseMultiplier, BuffType type, bool multiplicative)
	{
		if (CurrentBuffs[(int)type] == 0)
		{
			return 0f;
		}
		baseMultiplier += monster.SkillManager.GetBuffBonus(type);
		baseMultiplier *= monster.CurrentStats.BuffMultiplier;
		if (multiplicative)
		{
			return 1f - (1f - baseMultiplier) * Mathf.Pow(1f - baseMultiplier / 2f, CurrentBuffs[(int)type] - 1);
		}
		return baseMultiplier * GetBuffStrength(type);
	}

	/// <summary>
	/// The first stack counts in full and each further stack at half, as 1 + (n - 1) × 0.5. So 3
	/// stacks give 2.0, and no stacks give 0.
	/// </summary>
	public float GetBuffStrength(BuffType type)
	{
		float strength = 0f;
		if (CurrentBuffs[(int)type] > 0)
		{
			strength += 1f + (float)(GetBuffStacks(type) - 1) * 0.5f;
		}
		return strength;
	}

	/// <summary>
	/// Same shapes as GetBuffMultiplier but with no skill bonus. The debuff damage multiplier
	/// scales b before the multiplicative formula, but scales the final product in the linear case.
	/// Example with multiplier 1.5, b 0.2 and 2 stacks: multiplicative uses b 0.3 and gives 1 - 0.7
	/// × 0.85 = 0.405.
	/// </summary>
	public float GetDebuffMultiplier(float baseMultiplier, DebuffType type, bool multiplicative)
	{
		if (CurrentDebuffs[(int)type] == 0)
		{
			return 0f;
		}
		if (multiplicative)
		{
			baseMultiplier *= monster.SkillManager.GetDamageMultiplier(EElement.Debuff, EElement.Debuff, EElement.NoElement);
			return 1f - (1f - baseMultiplier) * Mathf.Pow(1f - baseMultiplier / 2f, CurrentDebuffs[(int)type] - 1);
		}
		return baseMultiplier * monster.SkillManager.GetDamageMultiplier(EElement.Debuff, EElement.Debuff, EElement.NoElement) * GetDebuffStrength(type);
	}

	public float GetDebuffStrength(DebuffType type)
	{
		float strength = 0f;
		if (CurrentDebuffs[(int)type] > 0)
		{
			strength += 1f + (float)(GetDebuffStacks(type) - 1) * 0.5f;
		}
		return strength;
	}

	public int GetBuffStacks(BuffType type)
	{
		return CurrentBuffs[(int)type];
	}

	public bool HasDebuff(DebuffType type)
	{
		return CurrentDebuffs[(int)type] > 0;
	}

	public int GetDebuffStacks(DebuffType type)
	{
		return CurrentDebuffs[(int)type];
	}

	/// <summary>
	/// Sum of the raw stack counts, unlike GetTotalDebuffStrength, which weights extra stacks at
	/// half.
	/// </summary>
	public int GetTotalDebuffCount()
	{
		int totalCount = 0;
		for (int i = 0; i < DebuffTypeCount; i++)
		{
			totalCount += CurrentDebuffs[i];
		}
		return totalCount;
	}

	/// <summary>
	/// Example: Poison at 2 stacks and Burn at 1 give 1.5 + 1 = 2.5.
	/// </summary>
	public float GetTotalDebuffStrength()
	{
		float totalStrength = 0f;
		for (int i = 0; i < DebuffTypeCount; i++)
		{
			totalStrength += GetDebuffStrength((DebuffType)i);
		}
		return totalStrength;
	}

	public int GetTotalBuffCount()
	{
		int totalCount = 0;
		for (int i = 0; i < BuffTypeCount; i++)
		{
			totalCount += CurrentBuffs[i];
		}
		return totalCount;
	}

	public float GetTotalBuffStrength()
	{
		float totalStrength = 0f;
		for (int i = 0; i < BuffTypeCount; i++)
		{
			totalStrength += GetBuffStrength((BuffType)i);
		}
		return totalStrength;
	}

	public bool HasAnyBuffs()
	{
		for (int i = 0; i < BuffTypeCount; i++)
		{
			if (HasBuff((BuffType)i))
			{
				return true;
			}
		}
		return false;
	}

	public bool HasAnyDebuffs()
	{
		for (int i = 0; i < DebuffTypeCount; i++)
		{
			if (HasDebuff((DebuffType)i))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Physical attacks use Might, magical ones Sorcery, and other damage types neither; Weakness
	/// then reduces the result multiplicatively. Example with neutral multipliers: one Might stack
	/// and one Weakness stack give 1.2 × 0.8 = 0.96.
	/// </summary>
	public float GetAttackDamageMultiplier(EDamageType damageType)
	{
		float multiplier = 1f;
		if (damageType == EDamageType.Physical)
		{
			multiplier *= 1f + GetBuffMultiplier(0.2f, BuffType.Might, false);
		}
		else if (damageType == EDamageType.Magical)
		{
			multiplier *= 1f + GetBuffMultiplier(0.2f, BuffType.Sorcery, false);
		}
		if (HasDebuff(DebuffType.Weakness))
		{
			multiplier *= 1f - GetDebuffMultiplier(0.2f, DebuffType.Weakness, true);
		}
		return multiplier;
	}

	/// <summary>
	/// Barrier stacks multiplicatively. With neutral multipliers, one stack gives 0.8 and two give
	/// 1 - 0.28 = 0.72.
	/// </summary>
	public float GetDamageReductionMultiplier()
	{
		return 1f - GetBuffMultiplier(0.2f, BuffType.Barrier, true);
	}

	/// <summary>
	/// Agility counts only against physical hits and SpellShield only against magical ones. Any
	/// other damage type always gets 0.
	/// </summary>
	public float GetDodgeChance(EDamageType damageType)
	{
		if (damageType == EDamageType.Physical && HasBuff(BuffType.Agility))
		{
			return GetBuffMultiplier(0.2f, BuffType.Agility, true);
		}
		if (damageType == EDamageType.Magical && HasBuff(BuffType.SpellShield))
		{
			return GetBuffMultiplier(0.2f, BuffType.SpellShield, true);
		}
		return 0f;
	}

	/// <summary>
	/// Channel lowers this factor the same way Barrier lowers damage taken.
	/// </summary>
	public float GetManaMultiplier()
	{
		return 1f - GetBuffMultiplier(0.2f, BuffType.Channel, true);
	}

	/// <summary>
	/// Acts only during combat. Glory adds crit chance linearly by strength and crit damage through
	/// the linear buff multiplier, while Chill and ArmorBreak scale mana regeneration and defence
	/// by their multiplicative debuff values. The edited stats are written back before the special
	/// buffs run, so they see these changes.
	/// </summary>
	public void CalculateCurrentStats()
	{
		MonsterStats currentStats = monster.CurrentStats;
		if (!GameStateManager.Instance.IsCombat())
		{
			return;
		}
		if (HasBuff(BuffType.Glory))
		{
			currentStats.critChance += 0.1f * GetBuffStrength(BuffType.Glory) * monster.CurrentStats.BuffMultiplier;
			currentStats.critDamage += GetBuffMultiplier(0.2f, BuffType.Glory, false);
		}
		if (HasDebuff(DebuffType.Chill))
		{
			currentStats.manaRegenerationMulti *= 1f - GetDebuffMultiplier(0.2f, DebuffType.Chill, true);
		}
		if (HasDebuff(DebuffType.ArmorBreak))
		{
			currentStats.defenseMulti *= 1f - GetDebuffMultiplier(0.25f, DebuffType.ArmorBreak, true);
		}
		monster.CurrentStats = currentStats;
		foreach (SpecialBuff specialBuff in SpecialBuffs)
		{
			specialBuff.CalculateCurrentStats(monster);
		}
	}

	/// <summary>
	/// ArmorBreak moves damageReduction its debuff fraction of the way toward 1. Example: with
	/// damageReduction 0.2 and one stack, 0.2 + 0.8 × 0.25 = 0.4.
	/// </summary>
	public void CalculateCurrentStatsPostMultiplication()
	{
		if (!GameStateManager.Instance.IsCombat())
		{
			return;
		}
		if (HasDebuff(DebuffType.ArmorBreak))
		{
			MonsterStats currentStats = monster.CurrentStats;
			currentStats.damageReduction += (1f - currentStats.damageReduction) * GetDebuffMultiplier(0.25f, DebuffType.ArmorBreak, true);
			monster.CurrentStats = currentStats;
		}
		foreach (SpecialBuff specialBuff in SpecialBuffs)
		{
			specialBuff.CalculateCurrentStatsPostMultiplication(monster);
		}
	}

	/// <summary>
	/// Queues one Sidekick hit per stack. The first always lands; each further one lands only
	/// outside previews and on a 50 percent roll, so previews show a single hit. A single target is
	/// used as is; for a group, the monster with the most current health is chosen, the earliest
	/// one on ties. Each hit deals 0.4 plus the skill bonus, times BuffMultiplier, times the attack
	/// stat. It is timed 0.4 seconds after the target's last queued hit for the first stack and
	/// 0.25 for extras.
	/// </summary>
	public void OnActionDamageStarted(ActionDamage action, bool isPreview)
	{
		for (int i = 0; i < GetBuffStacks(BuffType.Sidekick); i++)
		{
			if (i > 0 && (isPreview || UnityEngine.Random.Range(0f, 1f) < 0.5f))
			{
				continue;
			}
			Monster target = null;
			if (action.Action.Target is Monster)
			{
				target = (Monster)action.Action.Target;
			}
			else
			{
				foreach (Monster candidate in ((MonsterList)action.Action.Target).Monsters)
				{
					if (target == null || candidate.CurrentHealth > target.CurrentHealth)
					{
						target = candidate;
					}
				}
			}
			float time = ((i == 0) ? 0.4f : 0.25f);
			float damageMultiplier = (0.4f + monster.SkillManager.GetBuffBonus(BuffType.Sidekick)) * monster.CurrentStats.BuffMultiplier;
			action.AddDamageToQueue(target, damageMultiplier * action.GetAttackStatValue(), action.GetLastDamageQueueItemForMonster(target).time + time, null, EProcType.Sidekick);
			// Only real actions lengthen the action and schedule the visual, 0.3 seconds before
			// the time of the target's last queued hit.
			if (!isPreview)
			{
				action.Action.Duration += time;
				Timer.StartTimer(base.gameObject, action.GetLastDamageQueueItemForMonster(target).time - 0.3f, SidekickProcEffect, target);
			}
		}
		// Special buffs are visited from the end, so a buff that removes itself during its
		// callback does not shift the entries still to be visited.
		for (int specialBuffIndex = SpecialBuffs.Count - 1; specialBuffIndex >= 0; specialBuffIndex--)
		{
			SpecialBuffs[specialBuffIndex].OnActionDamageStarted(action, isPreview);
		}
	}

	public void OnActionHealStarted(ActionHeal action, bool isPreview)
	{
		for (int specialBuffIndex = SpecialBuffs.Count - 1; specialBuffIndex >= 0; specialBuffIndex--)
		{
			SpecialBuffs[specialBuffIndex].OnActionHealStarted(action, isPreview);
		}
	}

	public void SidekickProcEffect(Monster target)
	{
		AnimElement.PlayAnimElement(Prefabs.Instance.SidekickProcEffect, target.transform.position, target.Direction == 1);
	}

	/// <summary>
	/// Queues one Shock hit on this monster per stack, with the same rule as Sidekick: the first
	/// always, extras only outside previews and on a 50 percent roll. Each hit deals 0.4 plus the
	/// skill bonus, times shockMultiplicator, the attack stat and the debuff damage multiplier. It
	/// lands 0.4 seconds after the last hit queued on this monster.
	/// </summary>
	public void OnTargetedByActionDamage(ActionDamage action)
	{
		for (int i = 0; i < GetDebuffStacks(DebuffType.Shock); i++)
		{
			if (i > 0 && (action.IsPreview() || UnityEngine.Random.Range(0f, 1f) < 0.5f))
			{
				continue;
			}
			float shockDamage = (0.4f + monster.SkillManager.GetShockBaseDamageBonus()) * monster.CurrentStats.shockMultiplicator * action.GetAttackStatValue() * monster.SkillManager.GetDamageMultiplier(EElement.Debuff, EElement.Debuff, EElement.NoElement);
			action.AddDamageToQueue(monster, shockDamage, action.GetLastDamageQueueItemForMonster(monster).time + 0.4f, null, EProcType.Shock);
			if (!action.IsPreview())
			{
				// The visual is scheduled 0.4 seconds before the last queued hit's time. The index
				// i is passed so the effect can tell the first shock from later ones.
				Timer.StartTimer(monster.gameObject, action.GetLastDamageQueueItemForMonster(monster).time - 0.4f, TriggerShockEffect, action.Action.Caster, i);
				action.Action.Duration += 0.4f;
			}
		}
	}

	/// <summary>
	/// Each monster CombatController lists as allied with the attacker is told of the shock, with
	/// weight 1 for the first shock and 0.5 for later ones. UniqueTrigger is cleared afterwards.
	/// </summary>
	protected void TriggerShockEffect(Monster attacker, int shockNumber)
	{
		AnimElement.PlayAnimElement(Prefabs.Instance.ShockProcAnimElement, monster.GetCenterPosition() + new Vector3(0f, 0f, -3f));
		foreach (Monster alliedMonster in CombatController.Instance.GetAlliedMonsters(attacker))
		{
			alliedMonster.SkillManager.OnTriggerShockDamage(attacker, monster, (shockNumber != 0) ? 0.5f : 1f);
		}
		CombatController.Instance.UniqueTrigger.Clear();
	}

	/// <summary>
	/// Removes every special buff flagged to end with the turn, walking backwards so removals do
	/// not skip entries. Called with no stack count, RemoveSpecialBuff drops the whole first entry
	/// of that kind.
	/// </summary>
	public void EndCombatRound()
	{
		for (int specialBuffIndex = SpecialBuffs.Count - 1; specialBuffIndex >= 0; specialBuffIndex--)
		{
			if (SpecialBuffs[specialBuffIndex].EndsOnTurnEnd)
			{
				RemoveSpecialBuff(SpecialBuffs[specialBuffIndex].BuffType);
			}
		}
	}

	/// <summary>
	/// Lets each special buff react, back to front, then resets ChargeStackAtStartOfAction for the
	/// next action.
	/// </summary>
	public void OnActionFinished(BaseAction action)
	{
		for (int specialBuffIndex = SpecialBuffs.Count - 1; specialBuffIndex >= 0; specialBuffIndex--)
		{
			SpecialBuffs[specialBuffIndex].OnActionFinished(action);
		}
		ChargeStackAtStartOfAction = 0;
	}

	public float GetBlindMissChance()
	{
		return 0.5f;
	}

	/// <summary>
	/// With Blind present, a roll at or below the 50 percent miss chance makes the attack miss and
	/// uses up one Blind stack; hits leave Blind in place. Returns true when the attack goes ahead.
	/// </summary>
	public bool TryHittingEnemy()
	{
		if (GetSpecialBuff(ESpecialBuff.Blind) != null && UnityEngine.Random.Range(0f, 1f) <= GetBlindMissChance())
		{
			RemoveSpecialBuff(ESpecialBuff.Blind, 1);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Schedules Congeal only when a living opponent has the Congeal passive and mana is below
	/// twice its maximum, which keeps the damage base in TriggerCongealDamage positive at
	/// scheduling time. One visual at 0.2 and one damage tick at 0.5 are queued per Chill stack.
	/// congealTriggerCounter is not reset here; only TriggerUpkeepEffects resets it.
	/// </summary>
	public void TriggerEarlyUpkeepEffects()
	{
		bool opponentHasCongeal = false;
		foreach (Monster oppositeMonster in CombatController.Instance.GetOppositeMonsters(monster))
		{
			if (!oppositeMonster.IsDead() && oppositeMonster.SkillManager.HasPassiveSkill(typeof(PassiveCongeal)))
			{
				opponentHasCongeal = true;
			}
		}
		if (opponentHasCongeal && monster.CurrentMana < monster.MaxMana * 2)
		{
			for (int i = 0; i < GetDebuffStacks(DebuffType.Chill); i++)
			{
				monster.AddUpkeepTrigger(TriggerCongeal, 0.2f);
				monster.AddUpkeepTrigger(TriggerCongealDamage, 0.5f);
			}
		}
	}

	/// <summary>
	/// Resets the per-upkeep tick counters, then queues one Regeneration heal per stack and one
	/// visual plus damage pair per Poison and Burn stack. Each special buff then adds its own
	/// upkeep work.
	/// </summary>
	public void TriggerUpkeepEffects()
	{
		poisonTriggerCounter = 0;
		regenTriggerCounter = 0;
		burnTriggerCounter = 0;
		congealTriggerCounter = 0;
		for (int i = 0; i < GetBuffStacks(BuffType.Regeneration); i++)
		{
			monster.AddUpkeepTrigger(RegenerateMonster, 0.2f);
		}
		for (int j = 0; j < GetDebuffStacks(DebuffType.Poison); j++)
		{
			monster.AddUpkeepTrigger(TriggerPoison, 0.2f);
			monster.AddUpkeepTrigger(TriggerPoisonDamage, 0.5f);
		}
		for (int k = 0; k < GetDebuffStacks(DebuffType.Burn); k++)
		{
			monster.AddUpkeepTrigger(TriggerBurn, 0.2f);
			monster.AddUpkeepTrigger(TriggerBurnDamage, 0.5f);
		}
		foreach (SpecialBuff specialBuff in SpecialBuffs)
		{
			specialBuff.TriggerUpkeepEffects(monster);
		}
	}

	public void OnHeal()
	{
		foreach (SpecialBuff specialBuff in SpecialBuffs)
		{
			specialBuff.OnHeal();
		}
	}

	/// <summary>
	/// Uses the monster passed in, which hides the field of the same name. Heals 7.5 percent of max
	/// health plus the skill bonus, scaled by the regeneration and buff multipliers. Later ticks in
	/// the same upkeep and all champion ticks get half. Example: MaxHealth 400 with all multipliers
	/// 1 heals 30 on the first tick and 15 on the second.
	/// </summary>
	public void RegenerateMonster(Monster monster)
	{
		float healFraction = (0.075f + monster.SkillManager.GetBuffBonus(BuffType.Regeneration)) * monster.CurrentStats.regenMultiplicator * monster.CurrentStats.BuffMultiplier;
		if (regenTriggerCounter > 0 || monster.IsChampion)
		{
			healFraction *= 0.5f;
		}
		monster.Heal(monster, Mathf.RoundToInt((float)monster.MaxHealth * healFraction * monster.CurrentStats.healMultiplicator));
		// The weight reported to skills follows only the tick counter, so a champion's first tick
		// still reports 1.
		monster.SkillManager.OnRegenerationTrigger((regenTriggerCounter <= 0) ? 1f : 0.5f);
		regenTriggerCounter++;
	}

	public void TriggerPoison(Monster monster)
	{
		GameObject obj = UnityEngine.Object.Instantiate(Prefabs.Instance.PoisonProcEffect);
		obj.transform.position = monster.GetCenterPosition() + new Vector3(0f, 0f, -3f);
		obj.AddComponent<ParticleAutoDestroyer>();
	}

	public void TriggerBurn(Monster monster)
	{
		AnimElement.PlayAnimElement(Prefabs.Instance.BurnProcEffect, monster.GetCenterPosition() + new Vector3(0f, 0f, -3f));
	}

	public void TriggerCongeal(Monster monster)
	{
		AnimElement.PlayAnimElement(Prefabs.Instance.CongealProcEffect, monster.GetCenterPosition() + new Vector3(0f, 0f, -3f));
	}

	/// <summary>
	/// Deals 10 percent of max health times poisonMultiplicator as Earth damage, halved after the
	/// first tick of this upkeep. Example: MaxHealth 500 with multiplier 1 deals 50, then 25.
	/// Combat results and living opponents' skills get the rounded damage with weight 1 or 0.5.
	/// Here the counter rises after CheckDeath, while Burn and Congeal raise it before.
	/// </summary>
	public void TriggerPoisonDamage(Monster monster)
	{
		float poisonDamage = (float)monster.MaxHealth * 0.1f * monster.CurrentStats.poisonMultiplicator;
		if (poisonTriggerCounter > 0)
		{
			poisonDamage *= 0.5f;
		}
		monster.Hit(Mathf.RoundToInt(poisonDamage), false, EElement.Earth, EElement.Debuff, 0.4f, true, true, EProcType.None, EElement.NoElement);
		CombatController.Instance.CombatResult.TriggerDotDamage(monster, (poisonTriggerCounter <= 0) ? 1f : 0.5f);
		foreach (Monster oppositeMonster in CombatController.Instance.GetOppositeMonsters(monster))
		{
			if (!oppositeMonster.IsDead())
			{
				oppositeMonster.SkillManager.OnTriggerPoisonDamage(monster, Mathf.RoundToInt(poisonDamage), (poisonTriggerCounter <= 0) ? 1f : 0.5f);
			}
		}
		CombatController.Instance.UniqueTrigger.Clear();
		monster.CheckDeath();
		poisonTriggerCounter++;
	}

	/// <summary>
	/// The base is the higher of attack and magic, times burnMultiplicator, halved after the first
	/// tick. For non-keeper monsters it is scaled from 0.9 at level 0 to 2.3 at level 40, and
	/// doubled for champions; Mathf.Lerp holds higher levels at 2.3. Example: attack 50 at level 20
	/// with multiplier 1 gives 50 × 1.6 = 80.
	/// </summary>
	public void TriggerBurnDamage(Monster monster)
	{
		float burnDamage = Mathf.Max(monster.CurrentStats.attack, monster.CurrentStats.magic);
		burnDamage *= monster.CurrentStats.burnMultiplicator;
		if (burnTriggerCounter > 0)
		{
			burnDamage *= 0.5f;
		}
		if (!monster.IsKeeperMonster)
		{
			burnDamage *= Mathf.Lerp(0.9f, 2.3f, (float)monster.Level / 40f);
			if (monster.IsChampion)
			{
				burnDamage *= 2f;
			}
		}
		int damage = Mathf.RoundToInt(burnDamage);
		monster.Hit(damage, false, EElement.Fire, EElement.Debuff, 0.4f, true, true, EProcType.None, EElement.NoElement);
		CombatController.Instance.CombatResult.TriggerDotDamage(monster, (burnTriggerCounter <= 0) ? 1f : 0.5f);
		foreach (Monster oppositeMonster in CombatController.Instance.GetOppositeMonsters(monster))
		{
			if (!oppositeMonster.IsDead())
			{
				oppositeMonster.SkillManager.OnTriggerBurnDamage(monster, damage, (burnTriggerCounter <= 0) ? 1f : 0.5f);
			}
		}
		CombatController.Instance.UniqueTrigger.Clear();
		burnTriggerCounter++;
		monster.CheckDeath();
	}

	/// <summary>
	/// The base is twice max mana minus current mana, times congealMultiplicator, halved after the
	/// first tick. Keeper monsters take three quarters of it; others are scaled from 1 at level 0
	/// to 2.2 at level 40. Example: MaxMana 100 and CurrentMana 50 for a non-keeper at level 0 give
	/// 150.
	/// </summary>
	public void TriggerCongealDamage(Monster monster)
	{
		float congealDamage = (float)(monster.MaxMana * 2 - monster.CurrentMana) * monster.CurrentStats.congealMultiplicator;
		if (congealTriggerCounter > 0)
		{
			congealDamage *= 0.5f;
		}
		if (monster.IsKeeperMonster)
		{
			congealDamage *= 0.75f;
		}
		else
		{
			congealDamage *= Mathf.Lerp(1f, 2.2f, (float)monster.Level / 40f);
		}
		int damage = Mathf.RoundToInt(congealDamage);
		monster.Hit(damage, false, EElement.Water, EElement.Debuff, 0.4f, true, true, EProcType.None, EElement.NoElement);
		CombatController.Instance.CombatResult.TriggerDotDamage(monster, (congealTriggerCounter <= 0) ? 1f : 0.5f);
		foreach (Monster oppositeMonster in CombatController.Instance.GetOppositeMonsters(monster))
		{
			if (!oppositeMonster.IsDead())
			{
				oppositeMonster.SkillManager.OnTriggerCongealDamage(monster, damage, (congealTriggerCounter <= 0) ? 1f : 0.5f);
			}
		}
		CombatController.Instance.UniqueTrigger.Clear();
		congealTriggerCounter++;
		monster.CheckDeath();
	}

	/// <summary>
	/// Colour for the floating label AddDebuff shows. Random and unknown values fall back to grey.
	/// </summary>
	public static Color GetDebuffColor(DebuffType type)
	{
		switch (type)
		{
		case DebuffType.Shock:
			return new Color(0.5f, 0.45f, 0.05f);
		case DebuffType.Burn:
			return new Color(0.45f, 0.12f, 0.05f);
		case DebuffType.Poison:
			return new Color(0.2f, 0.4f, 0.05f);
		case DebuffType.Chill:
			return new Color(0.25f, 0.45f, 0.5f);
		case DebuffType.Weakness:
			return new Color(0.2f, 0.1f, 0.5f);
		case DebuffType.ArmorBreak:
			return new Color(0.4f, 0.35f, 0.35f);
		default:
			return Color.gray;
		}
	}

	/// <summary>
	/// Localised label text. Random yields an empty string.
	/// </summary>
	public static string GetDebuffName(DebuffType type)
	{
		switch (type)
		{
		case DebuffType.Shock:
			return Utils.LOCA("Shock", ELoca.Buffs);
		case DebuffType.Burn:
			return Utils.LOCA("Burn", ELoca.Buffs);
		case DebuffType.Poison:
			return Utils.LOCA("Poison", ELoca.Buffs);
		case DebuffType.Chill:
			return Utils.LOCA("Chill", ELoca.Buffs);
		case DebuffType.Weakness:
			return Utils.LOCA("Weakness", ELoca.Buffs);
		case DebuffType.ArmorBreak:
			return Utils.LOCA("Armor Break", ELoca.Buffs);
		default:
			return "";
		}
	}

	/// <summary>
	/// The percentages here repeat the base values used by the debuff formulas above, so changing a
	/// formula's constant needs the matching change here. Burn's text carries no number, since its
	/// damage scales with stats.
	/// </summary>
	public static string GetDebuffDescription(DebuffType type)
	{
		switch (type)
		{
		case DebuffType.Shock:
			return Utils.Format(Utils.LOCA("When attacking a shocked monster, deal an additional {0%} damage hit", ELoca.BuffDescription), 0.4f);
		case DebuffType.Poison:
			return Utils.Format(Utils.LOCA("Monster loses {0%} of its maximum health at the start of each turn", ELoca.BuffDescription), 0.1f);
		case DebuffType.Weakness:
			return Utils.Format(Utils.LOCA("Monster Deals {0%} less damage", ELoca.BuffDescription), 0.2f);
		case DebuffType.Chill:
			return Utils.Format(Utils.LOCA("Monster loses {0%} mana when applied. Mana regeneration reduced by {1%}", ELoca.BuffDescription), 0.1f, 0.2f);
		case DebuffType.Burn:
			return Utils.LOCA("Monster receives damage based on own attack or magic value (whichever is higher) at the start of each turn", ELoca.BuffDescription);
		case DebuffType.ArmorBreak:
			return Utils.Format(Utils.LOCA("Reduces defense by {0%}", ELoca.BuffDescription), 0.25f);
		default:
			return "";
		}
	}

	/// <summary>
	/// Random and unknown values fall back to the Might icon.
	/// </summary>
	public static string GetBuffIcon(BuffType type)
	{
		switch (type)
		{
		case BuffType.Might:
			return "buff_might";
		case BuffType.Sorcery:
			return "buff_sorcery";
		case BuffType.Glory:
			return "buff_glory";
		case BuffType.Sidekick:
			return "buff_sidekick";
		case BuffType.Regeneration:
			return "buff_regeneration";
		case BuffType.Channel:
			return "buff_channel";
		case BuffType.Agility:
			return "buff_agility";
		case BuffType.SpellShield:
			return "buff_spellshield";
		case BuffType.Barrier:
			return "buff_barrier";
		default:
			return "buff_might";
		}
	}

	/// <summary>
	/// Random and unknown values fall back to the Weakness icon.
	/// </summary>
	public static string GetDebuffIcon(DebuffType type)
	{
		switch (type)
		{
		case DebuffType.Burn:
			return "debuff_burn";
		case DebuffType.Chill:
			return "debuff_chill";
		case DebuffType.Shock:
			return "debuff_shock";
		case DebuffType.Weakness:
			return "debuff_weakness";
		case DebuffType.Poison:
			return "debuff_poison";
		case DebuffType.ArmorBreak:
			return "debuff_armorBreak";
		default:
			return "debuff_weakness";
		}
	}

	public static string GetBuffName(BuffType type)
	{
		switch (type)
		{
		case BuffType.Might:
			return Utils.LOCA("Might", ELoca.Buffs);
		case BuffType.Sorcery:
			return Utils.LOCA("Sorcery", ELoca.Buffs);
		case BuffType.Glory:
			return Utils.LOCA("Glory", ELoca.Buffs);
		case BuffType.Sidekick:
			return Utils.LOCA("Sidekick", ELoca.Buffs);
		case BuffType.Regeneration:
			return Utils.LOCA("Regeneration", ELoca.Buffs);
		case BuffType.Channel:
			return Utils.LOCA("Channel", ELoca.Buffs);
		case BuffType.Agility:
			return Utils.LOCA("Agility", ELoca.Buffs);
		case BuffType.SpellShield:
			return Utils.LOCA("Spellshield", ELoca.Buffs);
		case BuffType.Barrier:
			return Utils.LOCA("Barrier", ELoca.Buffs);
		default:
			return "";
		}
	}

	/// <summary>
	/// These numbers repeat the constants in GetAttackDamageMultiplier, CalculateCurrentStats,
	/// OnActionDamageStarted, RegenerateMonster, GetManaMultiplier, GetDodgeChance and
	/// GetDamageReductionMultiplier, so the text and the formulas must change together.
	/// </summary>
	public static string GetBuffDescription(BuffType type)
	{
		switch (type)
		{
		case BuffType.Might:
			return Utils.Format(Utils.LOCA("Physical skills deal {0%} more damage", ELoca.BuffDescription), 0.2f);
		case BuffType.Sorcery:
			return Utils.Format(Utils.LOCA("Magical skills deal {0%} more damage", ELoca.BuffDescription), 0.2f);
		case BuffType.Glory:
			return Utils.Format(Utils.LOCA("Increases critical chance by {0%} and critical damage by {1%}", ELoca.BuffDescription), 0.1f, 0.2f);
		case BuffType.Sidekick:
			return Utils.Format(Utils.LOCA("Each attack triggers an additional {0%} damage hit.", ELoca.BuffDescription), 0.4f);
		case BuffType.Regeneration:
			return Utils.Format(Utils.LOCA("Regenerates {0%} of maximum health at the start of the turn", ELoca.BuffDescription), 0.075f);
		case BuffType.Channel:
			return Utils.Format(Utils.LOCA("Active skills require {0%} less mana", ELoca.BuffDescription), 0.2f);
		case BuffType.Agility:
			return Utils.Format(Utils.LOCA("{0%} chance to dodge physical hits", ELoca.BuffDescription), 0.2f);
		case BuffType.SpellShield:
			return Utils.Format(Utils.LOCA("{0%} chance to dodge magical hits", ELoca.BuffDescription), 0.2f);
		case BuffType.Barrier:
			return Utils.Format(Utils.LOCA("Receive {0%} less damage", ELoca.BuffDescription), 0.2f);
		default:
			return "";
		}
	}
}
