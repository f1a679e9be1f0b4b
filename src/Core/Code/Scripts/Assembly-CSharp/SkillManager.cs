/*
 * Holds one monster's skills: the actions it can use, the actions that learned upgrades have
 * replaced, and its passive skills. It relays combat events and stat queries to those passives and
 * to the passives of living allies. Skills come in from the base list in Awake, from skill-tree
 * learning, from the AI and champion sets, and from save data, and SkillPoints moves by one on
 * each tree learn or unlearn. Many relays share CombatController.Instance.UniqueTrigger through
 * CheckUnique, so a passive flagged unique applies once per pass across the team, and several of
 * these passes clear that list when they finish. Saving stores actions by ID and passives by tree
 * index and occurrence; loading rebuilds the lists and then revalidates the trees.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillManager : MonoBehaviour
{
	/// <summary>
	/// Level at or above which LearnAISkills also adds AdvancedAISkills. With the default 10, a
	/// level 9 monster gets only AISkills and a level 10 monster gets both sets.
	/// </summary>
	public int AdvancedAILevelReq = 10;

	/// <summary>
	/// Prefabs whose BaseSkill component Awake sorts into Passives or Actions. ResetSkills keeps
	/// passives that come from this list, GetSkillCount leaves them out, and GetSupposedSkillCount
	/// counts the actions among them.
	/// </summary>
	public List<GameObject> BaseSkills;

	public List<GameObject> AISkills;

	public List<GameObject> AdvancedAISkills;

	public List<GameObject> ChampionSkills;

	/// <summary>
	/// Prefab whose PassiveSkill is active while the monster's Shift is Light. GetShiftPassive
	/// selects it and UpdateShiftPassive swaps it into Passives.
	/// </summary>
	public GameObject LightSkill;

	public GameObject DarkSkill;

	/// <summary>
	/// Owning Monster, read from the same GameObject in Awake. Every relay passes it to the
	/// passives as the owner.
	/// </summary>
	private Monster monster;

	/// <summary>
	/// Scratch map from a passive skill ID to how many tree entries with that ID StoreSkillData has
	/// already walked past in the current tree.
	/// </summary>
	private Dictionary<int, int> passiveOccurances = new Dictionary<int, int>();

	/// <summary>
	/// Passives that CheckOncePerActionTrigger has let fire during the current action.
	/// OnActionFinished empties it.
	/// </summary>
	protected List<PassiveSkill> oncePerActionTrigger = new List<PassiveSkill>();

	public List<BaseAction> Actions { get; protected set; }

	/// <summary>
	/// Actions that a learned upgrade has replaced in Actions. They are kept so unlearning can
	/// restore them, and they still count in GetSkillCount and in saves.
	/// </summary>
	public List<BaseAction> ParentActions { get; protected set; }

	public List<PassiveSkill> Passives { get; protected set; }

	/// <summary>
	/// Extra passive applied in CalculateBaseStats ahead of the learned ones, without being a
	/// member of Passives.
	/// </summary>
	public PassiveSkill TooltipPassive { get; set; }

	public SkillTree[] SkillTrees { get; protected set; }

	public int SkillPoints { get; set; }

	public bool UsedSkillPotion { get; set; }

	public int ManaStartOfAction { get; set; }

	/// <summary>
	/// Creates the lists before any other query can reach them and starts SkillPoints at 12.
	/// GetComponents returns every SkillTree on this GameObject, and the order of that array is the
	/// tree index that saves use.
	/// </summary>
	private void Awake()
	{
		Passives = new List<PassiveSkill>();
		Actions = new List<BaseAction>();
		ParentActions = new List<BaseAction>();
		monster = GetComponent<Monster>();
		SkillPoints = 12;
		SkillTrees = base.gameObject.GetComponents<SkillTree>();
		foreach (GameObject baseSkill in BaseSkills)
		{
			if (baseSkill == null)
			{
				BaseSkills[0] = baseSkill;
			}
			// A skill that is not a PassiveSkill is cast to BaseAction, so each base prefab must
			// carry one of the two types or the cast throws.
			BaseSkill skill = baseSkill.GetComponent<BaseSkill>();
			if (skill is PassiveSkill)
			{
				Passives.Add((PassiveSkill)skill);
			}
			else
			{
				Actions.Add((BaseAction)skill);
			}
		}
	}

	/// <summary>
	/// Refunds one point for each learned entry in every tier of every tree and empties both action
	/// lists. It then removes passives, keeping only base-list passives, null entries and the
	/// current shift passive.
	/// </summary>
	public void ResetSkills()
	{
		SkillTree[] skillTrees = SkillTrees;
		foreach (SkillTree skillTree in skillTrees)
		{
			for (int j = 0; j < SkillTree.TierCount; j++)
			{
				List<SkillTreeEntry> skillsByTier = skillTree.GetSkillsByTier(j);
				foreach (SkillTreeEntry skillTreeEntry in skillsByTier)
				{
					if (skillTreeEntry.Learned)
					{
						skillTreeEntry.Learned = false;
						SkillPoints++;
					}
				}
			}
		}
		Actions.Clear();
		ParentActions.Clear();
		// Iterating from the end keeps the indices still to be visited valid after RemoveAt shifts
		// later elements down.
		for (int passiveIndex = Passives.Count - 1; passiveIndex >= 0; passiveIndex--)
		{
			if (Passives[passiveIndex] != null && !BaseSkills.Contains(Passives[passiveIndex].gameObject) && GetShiftPassive() != Passives[passiveIndex])
			{
				Passives.RemoveAt(passiveIndex);
			}
		}
	}

	/// <summary>
	/// Non-unique passives always pass. A unique passive passes on its first call, which records it
	/// in the list, and fails on every later call until someone clears that list. For example, if
	/// two allies both own unique passive X, only the first copy reached contributes in
	/// GetDodgeChance. Stat passes supply UniqueTriggerStats, and everything else uses the default
	/// UniqueTrigger.
	/// </summary>
	protected bool CheckUnique(PassiveSkill passive, List<Referenceable> triggerList = null)
	{
		if (!passive.IsUnique)
		{
			return true;
		}
		if (triggerList == null)
		{
			triggerList = CombatController.Instance.UniqueTrigger;
		}
		if (triggerList.Contains(passive))
		{
			return false;
		}
		triggerList.Add(passive);
		return true;
	}

	/// <summary>
	/// Lets a passive fire at most once per owned copy during one action. If the passive appears
	/// twice in Passives, ownedCount is 2: the first two calls record it and return true, and the
	/// third returns false until OnActionFinished clears the record.
	/// </summary>
	public bool CheckOncePerActionTrigger(PassiveSkill passive)
	{
		int ownedCount = 0;
		int triggeredCount = 0;
		foreach (PassiveSkill passiveSkill in Passives)
		{
			if (passive == passiveSkill)
			{
				ownedCount++;
			}
		}
		foreach (PassiveSkill item in oncePerActionTrigger)
		{
			if (passive == item)
			{
				triggeredCount++;
			}
		}
		if (triggeredCount < ownedCount)
		{
			oncePerActionTrigger.Add(passive);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Dark is tested first. Any other shift, or an unset prefab for the current shift, yields
	/// null.
	/// </summary>
	public PassiveSkill GetShiftPassive()
	{
		if (monster.Shift == EShift.Dark && DarkSkill != null)
		{
			return DarkSkill.GetComponent<PassiveSkill>();
		}
		if (monster.Shift == EShift.Light && LightSkill != null)
		{
			return LightSkill.GetComponent<PassiveSkill>();
		}
		return null;
	}

	/// <summary>
	/// Both shift passives are removed before the current one is added, so switching shift does not
	/// leave the old passive behind. List.Remove takes out only one occurrence. Equipment
	/// validation runs afterwards, with the new passive set in place.
	/// </summary>
	public void UpdateShiftPassive()
	{
		if (LightSkill != null)
		{
			Passives.Remove(LightSkill.GetComponent<PassiveSkill>());
		}
		if (DarkSkill != null)
		{
			Passives.Remove(DarkSkill.GetComponent<PassiveSkill>());
		}
		PassiveSkill shiftPassive = GetShiftPassive();
		if (shiftPassive != null)
		{
			Passives.Add(shiftPassive);
		}
		monster.Equipment.ValidateEquipment();
	}

	/// <summary>
	/// Adds prefab skills directly, without marking tree entries or spending points. A second call
	/// adds duplicates.
	/// </summary>
	public void LearnAISkills()
	{
		foreach (GameObject aISkill in AISkills)
		{
			LearnSkill(aISkill);
		}
		if (monster.Level >= AdvancedAILevelReq)
		{
			foreach (GameObject advancedAISkill in AdvancedAISkills)
			{
				LearnSkill(advancedAISkill);
			}
		}
	}

	/// <summary>
	/// Sorts the prefab's skill into Passives or Actions the same way Awake does. No tree entry is
	/// marked and SkillPoints is unchanged.
	/// </summary>
	public void LearnSkill(GameObject skillGO)
	{
		BaseSkill skill = skillGO.GetComponent<BaseSkill>();
		if (skill is PassiveSkill)
		{
			Passives.Add((PassiveSkill)skill);
		}
		else
		{
			Actions.Add((BaseAction)skill);
		}
	}

	/// <summary>
	/// Returns the PassiveChampion from the first ChampionSkills prefab that has one, or null if
	/// none does.
	/// </summary>
	public PassiveChampion GetChampionPassive()
	{
		foreach (GameObject championSkill in ChampionSkills)
		{
			PassiveChampion championPassive = championSkill.GetComponent<PassiveChampion>();
			if (championPassive != null)
			{
				return championPassive;
			}
		}
		return null;
	}

	public void LearnChampionSkills()
	{
		foreach (GameObject championSkill in ChampionSkills)
		{
			BaseSkill skill = championSkill.GetComponent<BaseSkill>();
			if (skill is PassiveSkill)
			{
				Passives.Add((PassiveSkill)skill);
			}
			else
			{
				Actions.Add((BaseAction)skill);
			}
		}
	}

	/// <summary>
	/// Marks as learned the entries in each tree's first available tier whose skill belongs to
	/// BaseSkills, but only when learnBaseActions is true. It changes neither the lists nor
	/// SkillPoints, because Awake already added the base skills.
	/// </summary>
	public void InitSkills(bool learnBaseActions)
	{
		SkillTree[] skillTrees = SkillTrees;
		foreach (SkillTree skillTree in skillTrees)
		{
			List<SkillTreeEntry> firstAvailableTier = skillTree.GetFirstAvailableTier();
			foreach (SkillTreeEntry skillTreeEntry in firstAvailableTier)
			{
				if (skillTreeEntry.Skill != null && BaseSkills.Contains(skillTreeEntry.Skill.gameObject) && learnBaseActions)
				{
					skillTreeEntry.Learned = true;
				}
			}
		}
	}

	/// <summary>
	/// Follows the upgrade chain upward from action. It looks for a tree entry whose action has
	/// this action as ParentAction and whose mana cost fits the AI's available mana, then recurses
	/// from that child. Learned status is not checked, and the deepest reachable action, or action
	/// itself, is returned.
	/// </summary>
	public BaseAction GetHighestUsableSkill(BaseAction action)
	{
		SkillTree[] skillTrees = SkillTrees;
		foreach (SkillTree skillTree in skillTrees)
		{
			for (int i = 0; i < SkillTree.TierCount; i++)
			{
				// Tier i is skipped when (i-1)*10 exceeds the level, and every tier above 0 is
				// skipped at level 3 or below. At level 5, tiers 0 and 1 pass (-10 and 0 are both
				// at most 5) and tier 2 is skipped (10 > 5). At level 15, tier 2 passes and tier 3
				// is skipped (20 > 15).
				if ((i - 1) * 10 > monster.Level || (i != 0 && monster.Level <= 3))
				{
					continue;
				}
				List<SkillTreeEntry> skillsByTier = skillTree.GetSkillsByTier(i);
				foreach (SkillTreeEntry skillTreeEntry in skillsByTier)
				{
					BaseAction baseAction = skillTreeEntry.Skill as BaseAction;
					if (baseAction != null && baseAction.ParentAction == action && baseAction.GetManaCost(monster) <= monster.AI.GetAvailableMana())
					{
						// The first matching child wins, in tree, tier and entry order. Each
						// recursion restarts the search from the first tree.
						return GetHighestUsableSkill(baseAction);
					}
				}
			}
		}
		return action;
	}

	/// <summary>
	/// Same chain walk as GetHighestUsableSkill, but it only follows learned entries and ignores
	/// level and mana.
	/// </summary>
	public BaseAction GetHighestAvailableSkill(BaseAction action)
	{
		SkillTree[] skillTrees = SkillTrees;
		foreach (SkillTree skillTree in skillTrees)
		{
			for (int i = 0; i < SkillTree.TierCount; i++)
			{
				List<SkillTreeEntry> skillsByTier = skillTree.GetSkillsByTier(i);
				foreach (SkillTreeEntry skillTreeEntry in skillsByTier)
				{
					if (skillTreeEntry.Learned)
					{
						BaseAction baseAction = skillTreeEntry.Skill as BaseAction;
						if (baseAction != null && baseAction.ParentAction == action)
						{
							return GetHighestAvailableSkill(baseAction);
						}
					}
				}
			}
		}
		return action;
	}

	private void Update()
	{
	}

	/// <summary>
	/// Spends one point and adds the skill, then recalculates stats and notifies
	/// MonsterTeamManager. An upgrade whose parent is currently in Actions takes the parent's slot.
	/// For example, with Actions [A, B, C], learning B' (parent B) moves B to ParentActions and
	/// leaves Actions as [A, B', C].
	/// </summary>
	public void LearnSkill(SkillTreeEntry skill)
	{
		skill.Learned = true;
		SkillPoints--;
		if (skill.Skill is PassiveSkill)
		{
			Passives.Add((PassiveSkill)skill.Skill);
		}
		else if (Actions.Contains(((BaseAction)skill.Skill).ParentAction))
		{
			// The index is read before Remove, so the insert puts the upgrade in the position the
			// parent occupied.
			int index = Actions.IndexOf(((BaseAction)skill.Skill).ParentAction);
			ParentActions.Add(((BaseAction)skill.Skill).ParentAction);
			Actions.Remove(((BaseAction)skill.Skill).ParentAction);
			Actions.Insert(index, (BaseAction)skill.Skill);
		}
		else
		{
			// A skill with no parent, or whose parent is not currently in Actions, is appended to
			// the end.
			Actions.Add((BaseAction)skill.Skill);
		}
		monster.CalculateCurrentStats();
		MonsterTeamManager.Instance.OnMonsterLearnedSkill(monster);
	}

	/// <summary>
	/// Reverses LearnSkill by refunding a point and removing the skill, but it does not recalculate
	/// stats.
	/// </summary>
	public void UnlearnSkill(SkillTreeEntry skill)
	{
		skill.Learned = false;
		SkillPoints++;
		if (skill.Skill is PassiveSkill)
		{
			Passives.Remove((PassiveSkill)skill.Skill);
		}
		else if (ParentActions.Contains((BaseAction)skill.Skill))
		{
			ParentActions.Remove((BaseAction)skill.Skill);
		}
		else
		{
			// If this upgrade's parent was parked in ParentActions, the parent goes back into
			// Actions at the end of the list, not at its former index, before the upgrade is
			// removed.
			BaseAction parentAction = ((BaseAction)skill.Skill).ParentAction;
			if (ParentActions.Contains(parentAction))
			{
				Actions.Add(parentAction);
				ParentActions.Remove(parentAction);
			}
			Actions.Remove((BaseAction)skill.Skill);
		}
	}

	/// <summary>
	/// Compares exact runtime types, so a subclass of the given type does not match.
	/// </summary>
	public bool HasPassiveSkill(Type type)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			if (passiveSkill.GetType() == type)
			{
				return true;
			}
		}
		return false;
	}

	public PassiveSkill GetPassiveSkill(Type type)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			if (passiveSkill.GetType() == type)
			{
				return passiveSkill;
			}
		}
		return null;
	}

	/// <summary>
	/// Counts each copy, so a passive learned from two tree entries returns 2.
	/// </summary>
	public int GetPassiveSkillCount(Type type)
	{
		int count = 0;
		foreach (PassiveSkill passiveSkill in Passives)
		{
			if (passiveSkill.GetType() == type)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The first passive in list order that supplies a replacement decides the result.
	/// </summary>
	public GameObject GetDefaultAttackReplacement()
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			GameObject defaultAttackReplacement = passiveSkill.GetDefaultAttackReplacement();
			if (defaultAttackReplacement != null)
			{
				return defaultAttackReplacement;
			}
		}
		return null;
	}

	public void CalculateCurrentStats()
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnCalculateStats(monster);
		}
	}

	/// <summary>
	/// TooltipPassive is applied before the passives in Passives.
	/// </summary>
	public void CalculateBaseStats()
	{
		if (TooltipPassive != null)
		{
			TooltipPassive.OnCalculateBaseStats(monster);
		}
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnCalculateBaseStats(monster);
		}
	}

	/// <summary>
	/// The parameter shadows the field, so passives receive the teammate being calculated.
	/// Deduplication uses UniqueTriggerStats, which this method does not clear.
	/// </summary>
	public void CalculateTeamMonsterStats(Monster monster)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			if (CheckUnique(passiveSkill, CombatController.Instance.UniqueTriggerStats))
			{
				passiveSkill.OnCalculateTeamMonsterStats(monster);
			}
		}
	}

	public void CalculateEnemyStats(Monster enemy)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			if (CheckUnique(passiveSkill, CombatController.Instance.UniqueTriggerStats))
			{
				passiveSkill.OnCalculateEnemyStats(enemy);
			}
		}
	}

	/// <summary>
	/// Runs passes 0, 1 and 2, cast to ECalculateStatsPass, and every passive sees one pass before
	/// any passive sees the next.
	/// </summary>
	public void CalculateCurrentStatsPostMultiplication()
	{
		for (int i = 0; i < 3; i++)
		{
			foreach (PassiveSkill passiveSkill in Passives)
			{
				passiveSkill.OnCalculateStatsPostMultiplication(monster, (ECalculateStatsPass)i);
			}
		}
	}

	public void OnActionStarted(BaseAction action)
	{
	}

	/// <summary>
	/// Notifies its own passives, then the passives of each living monster that CombatController
	/// reports as allied. Last, it clears oncePerActionTrigger so the next action's counts start at
	/// zero.
	/// </summary>
	public void OnActionFinished(BaseAction action)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnActionFinished(monster, action);
		}
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(monster);
		foreach (Monster item in alliedMonsters)
		{
			if (item.IsDead())
			{
				continue;
			}
			foreach (PassiveSkill allyPassive in item.SkillManager.Passives)
			{
				allyPassive.OnAllyActionFinished(monster, action);
			}
		}
		oncePerActionTrigger.Clear();
	}

	/// <summary>
	/// Sums the bonus only from the passives of living allies returned by CombatController, with
	/// unique passives counted once. UniqueTrigger is cleared afterwards so the next query starts
	/// fresh.
	/// </summary>
	public float GetBuffBonus(BuffManager.BuffType buffType)
	{
		float buffBonus = 0f;
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(monster);
		foreach (Monster item in alliedMonsters)
		{
			if (item.IsDead())
			{
				continue;
			}
			foreach (PassiveSkill passiveSkill in item.SkillManager.Passives)
			{
				if (CheckUnique(passiveSkill))
				{
					buffBonus += passiveSkill.GetBuffBonus(buffType);
				}
			}
		}
		CombatController.Instance.UniqueTrigger.Clear();
		return buffBonus;
	}

	public void OnActionBuffStarted(ActionBuff action)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnActionBuffStarted(action);
		}
	}

	public void OnAllyActionBuffStarted(ActionBuff action)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnAllyActionBuffStarted(monster, action);
		}
	}

	/// <summary>
	/// Every own passive fires, while ally passives are filtered by uniqueness and receive the ally
	/// as their owner.
	/// </summary>
	public void OnActionDamageStarted(ActionDamage action)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnActionDamageStarted(action);
		}
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(monster);
		foreach (Monster item in alliedMonsters)
		{
			if (item.IsDead())
			{
				continue;
			}
			foreach (PassiveSkill allyPassive in item.SkillManager.Passives)
			{
				if (CheckUnique(allyPassive))
				{
					allyPassive.OnAllyActionDamageStarted(item, action);
				}
			}
		}
		CombatController.Instance.UniqueTrigger.Clear();
	}

	public void PostActionDamageStarted(ActionDamage action)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.PostActionDamageStarted(action);
		}
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(monster);
		foreach (Monster item in alliedMonsters)
		{
			if (item.IsDead())
			{
				continue;
			}
			foreach (PassiveSkill allyPassive in item.SkillManager.Passives)
			{
				allyPassive.PostAllyActionDamageStarted(item, action);
			}
		}
	}

	/// <summary>
	/// Own passives are summed without a uniqueness filter, and ally passives are deduplicated
	/// through UniqueTrigger.
	/// </summary>
	public float GetCritChanceBonus(Monster target, ActionDamage action)
	{
		float critChanceBonus = 0f;
		foreach (PassiveSkill passiveSkill in Passives)
		{
			critChanceBonus += passiveSkill.GetCritChanceBonus(target, action);
		}
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(monster);
		foreach (Monster item in alliedMonsters)
		{
			if (item.IsDead())
			{
				continue;
			}
			foreach (PassiveSkill allyPassive in item.SkillManager.Passives)
			{
				if (CheckUnique(allyPassive))
				{
					critChanceBonus += allyPassive.GetAllyCritChanceBonus(target, action);
				}
			}
		}
		CombatController.Instance.UniqueTrigger.Clear();
		return critChanceBonus;
	}

	public bool IsActionHitUndodgeable(Monster target, ActionDamage action)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			if (passiveSkill.IsActionHitUndodgeable(action))
			{
				return true;
			}
		}
		return false;
	}

	public float GetDodgeChance(Monster attacker)
	{
		float dodgeChance = 0f;
		foreach (PassiveSkill passiveSkill in Passives)
		{
			// Each new chance applies only to the share that has not yet dodged. Chances of 0.2
			// and then 0.5 give 0.2 + 0.8 * 0.5 = 0.6, so the total stays within 0 to 1 as long as
			// each input does.
			dodgeChance += (1f - dodgeChance) * passiveSkill.GetDodgeChance(monster, attacker);
		}
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(monster);
		foreach (Monster item in alliedMonsters)
		{
			if (item.IsDead())
			{
				continue;
			}
			foreach (PassiveSkill allyPassive in item.SkillManager.Passives)
			{
				if (CheckUnique(allyPassive))
				{
					dodgeChance += (1f - dodgeChance) * allyPassive.GetAllyDodgeChance(attacker);
				}
			}
		}
		CombatController.Instance.UniqueTrigger.Clear();
		return dodgeChance;
	}

	/// <summary>
	/// Notifies living allies' passives, passing each ally as owner and this monster as the one
	/// that dodged.
	/// </summary>
	public void OnDodgedHit()
	{
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(monster);
		foreach (Monster item in alliedMonsters)
		{
			if (item.IsDead())
			{
				continue;
			}
			foreach (PassiveSkill passiveSkill in item.SkillManager.Passives)
			{
				if (CheckUnique(passiveSkill))
				{
					passiveSkill.OnDodgeHit(item, monster);
				}
			}
		}
		CombatController.Instance.UniqueTrigger.Clear();
	}

	/// <summary>
	/// Only this monster's passives contribute, and the target argument is not used.
	/// </summary>
	public float GetCritChanceBonus(Monster target, ActionHeal action)
	{
		float critChanceBonus = 0f;
		foreach (PassiveSkill passiveSkill in Passives)
		{
			critChanceBonus += passiveSkill.GetCritChanceBonus(action);
		}
		return critChanceBonus;
	}

	/// <summary>
	/// Damage is passed by reference through the passives in list order, so each passive sees the
	/// previous ones' changes.
	/// </summary>
	public void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical, EProcType procType)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnActionDamageHit(action, target, ref damage, isCritical, procType);
		}
	}

	/// <summary>
	/// Forwards to each living ally's SkillManager.OnAllyActionDamagePostHit, which hands that ally
	/// in as the owner.
	/// </summary>
	public void OnActionDamagePostHit(ActionDamage action, Monster target, float damage, bool isCritical)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnActionDamagePostHit(action, target, damage, isCritical);
		}
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(monster);
		foreach (Monster item in alliedMonsters)
		{
			if (!item.IsDead())
			{
				item.SkillManager.OnAllyActionDamagePostHit(action, target, damage, isCritical);
			}
		}
	}

	public void OnAllyActionDamagePostHit(ActionDamage action, Monster target, float damage, bool isCritical)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnAllyActionDamagePostHit(monster, action, target, damage, isCritical);
		}
	}

	/// <summary>
	/// Unique passives are recorded in UniqueTrigger, which this method does not clear.
	/// </summary>
	public void OnAllyActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical, EProcType procType)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			if (CheckUnique(passiveSkill))
			{
				passiveSkill.OnAllyActionDamageHit(action, target, ref damage, isCritical, procType);
			}
		}
	}

	/// <summary>
	/// Damage flows by reference through the own passives first and then through living allies'
	/// passives.
	/// </summary>
	public void OnBeingHit(ActionDamage action, Monster attacker, ref float damage)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnBeingHit(action, monster, attacker, ref damage);
		}
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(monster);
		foreach (Monster item in alliedMonsters)
		{
			if (item.IsDead())
			{
				continue;
			}
			foreach (PassiveSkill allyPassive in item.SkillManager.Passives)
			{
				allyPassive.OnAllyBeingHit(action, monster, attacker, ref damage);
			}
		}
	}

	public void AfterBeingAttacked(Monster attacker)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.AfterBeingAttacked(monster, attacker);
		}
	}

	/// <summary>
	/// Starts at 1 and adds each increase, so increases of 0.1 and 0.25 give 1.35.
	/// </summary>
	public float GetGoldMultiplicator()
	{
		float goldMultiplicator = 1f;
		foreach (PassiveSkill passiveSkill in Passives)
		{
			goldMultiplicator += passiveSkill.GetGoldIncrease();
		}
		return goldMultiplicator;
	}

	public float GetRedirectAttackChance(Monster target, Monster redirectTo, Monster attacker)
	{
		float redirectChance = 0f;
		foreach (PassiveSkill passiveSkill in Passives)
		{
			// The passive receives the owning monster first, then redirectTo, target and attacker,
			// which is a different order from this method's parameters.
			redirectChance += passiveSkill.GetRedirectAttackChance(monster, redirectTo, target, attacker);
		}
		return redirectChance;
	}

	/// <summary>
	/// Stops at the first passive that returns true, so later passives are not asked.
	/// </summary>
	public bool PreventDeath()
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			if (passiveSkill.PreventDeath(monster))
			{
				return true;
			}
		}
		return false;
	}

	public void OnActionHealStarted(ActionHeal action)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnActionHealStarted(action);
		}
	}

	public void PostActionHealStarted(ActionHeal action)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.PostActionHealStarted(action);
		}
	}

	public void OnActionHealTarget(ActionHeal action, Monster target, ref float healAmount)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnActionHealTarget(action, target, ref healAmount);
		}
	}

	public void OnHealTarget(Monster target, float healAmount, bool isCritical)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnHealTarget(monster, target, healAmount, isCritical);
		}
	}

	/// <summary>
	/// The parameter shadows the monster field, so passives receive the caller's monster.
	/// </summary>
	public void OnHeal(Monster monster)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnHeal(monster);
		}
	}

	public void OnManaRegenerated(int manaAmount)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnManaRegenerated(monster, manaAmount);
		}
	}

	public void OnAllyManaSpent(int manaAmount, int originalCost, Monster ally, bool triggerManaDonor = true)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnAllyManaSpent(monster, ally, manaAmount, originalCost, triggerManaDonor);
		}
	}

	public void OnAllyHeal(Monster target, int healValue, bool isHealingLink)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			if (CheckUnique(passiveSkill))
			{
				passiveSkill.OnAllyHeal(monster, target, healValue, isHealingLink);
			}
		}
	}

	public void OnReceiveShield(Monster source, int shieldAmount)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnReceiveShield(monster, source, shieldAmount);
		}
	}

	public void OnApplyShield(Monster target, int shieldAmount)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnApplyShield(monster, target, shieldAmount);
		}
	}

	public void OnActionShieldStarted(ActionShield action)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnActionShieldStarted(action);
		}
	}

	public void PostActionShieldStarted(ActionShield action)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.PostActionShieldStarted(action);
		}
	}

	public void OnActionShieldTarget(ActionShield action, Monster target, ref float shieldAmount)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnActionShieldTarget(action, target, ref shieldAmount);
		}
	}

	public void OnApplyBuff(Monster target, BuffManager.BuffType buffType, float intensity)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnApplyBuff(monster, target, buffType, intensity);
		}
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(monster);
		foreach (Monster item in alliedMonsters)
		{
			if (item.IsDead())
			{
				continue;
			}
			foreach (PassiveSkill allyPassive in item.SkillManager.Passives)
			{
				allyPassive.OnAllyApplyBuff(monster, target, buffType, intensity);
			}
		}
	}

	public void OnReceiveBuff(BuffManager.BuffType buffType, BuffSourceChain source)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnReceiveBuff(monster, buffType, source);
		}
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(monster);
		foreach (Monster item in alliedMonsters)
		{
			if (item.IsDead())
			{
				continue;
			}
			foreach (PassiveSkill allyPassive in item.SkillManager.Passives)
			{
				if (CheckUnique(allyPassive))
				{
					allyPassive.OnAllyReceiveBuff(item, monster, buffType, source);
				}
			}
		}
		CombatController.Instance.UniqueTrigger.Clear();
	}

	public void OnReceiveSpecialBuff(BuffManager.ESpecialBuff specialBuff, int stacks, bool triggerEffects)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnReceiveSpecialBuff(monster, specialBuff, stacks, triggerEffects);
		}
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(monster);
		foreach (Monster item in alliedMonsters)
		{
			if (item.IsDead())
			{
				continue;
			}
			foreach (PassiveSkill allyPassive in item.SkillManager.Passives)
			{
				allyPassive.OnAllyReceiveSpecialBuff(item, monster, specialBuff, stacks);
			}
		}
	}

	public void OnRemoveBuff(ActionDamage action, Monster target, BuffManager.BuffType buff)
	{
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(monster);
		foreach (Monster item in alliedMonsters)
		{
			if (item.IsDead())
			{
				continue;
			}
			foreach (PassiveSkill passiveSkill in item.SkillManager.Passives)
			{
				passiveSkill.OnAllyRemoveBuff(action, target, buff);
			}
		}
	}

	public void OnConsumeCharges(int chargesCount)
	{
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(monster);
		foreach (Monster item in alliedMonsters)
		{
			if (item.IsDead())
			{
				continue;
			}
			foreach (PassiveSkill passiveSkill in item.SkillManager.Passives)
			{
				passiveSkill.OnAllyConsumeCharges(item, monster, chargesCount);
			}
		}
	}

	/// <summary>
	/// Allies are looked up from applier, not from this monster. UniqueTrigger is not cleared here.
	/// </summary>
	public void OnApplyDebuffToEnemy(Monster applier, BaseAction action, Monster target, BuffManager.DebuffType debuffType, float intensity)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnApplyDebuffToEnemy(applier, action, target, debuffType, intensity);
		}
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(applier);
		foreach (Monster item in alliedMonsters)
		{
			if (item.IsDead())
			{
				continue;
			}
			foreach (PassiveSkill allyPassive in item.SkillManager.Passives)
			{
				if (CheckUnique(allyPassive))
				{
					allyPassive.OnAllyApplyDebuffToEnemy(applier, action, target, debuffType, intensity);
				}
			}
		}
	}

	public void OnCombatStart(bool isBackup)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnCombatStart(monster, isBackup);
		}
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(monster);
		foreach (Monster item in alliedMonsters)
		{
			if (item.IsDead())
			{
				continue;
			}
			foreach (PassiveSkill allyPassive in item.SkillManager.Passives)
			{
				allyPassive.OnAllyCombatStart(item, monster, isBackup);
			}
		}
	}

	public void OnMonsterUpkeep()
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnMonsterUpkeep(monster);
		}
	}

	/// <summary>
	/// Unique passives are recorded in UniqueTrigger without clearing it afterwards, and the same
	/// applies to the poison, congeal and shock triggers below.
	/// </summary>
	public void OnTriggerBurnDamage(Monster enemy, int damage, float intensity)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			if (CheckUnique(passiveSkill))
			{
				passiveSkill.OnTriggerBurnDamage(monster, enemy, damage, intensity);
			}
		}
	}

	public void OnTriggerPoisonDamage(Monster enemy, int damage, float intensity)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			if (CheckUnique(passiveSkill))
			{
				passiveSkill.OnTriggerPoisonDamage(monster, enemy, damage, intensity);
			}
		}
	}

	public void OnTriggerCongealDamage(Monster enemy, int damage, float intensity)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			if (CheckUnique(passiveSkill))
			{
				passiveSkill.OnTriggerCongealDamage(monster, enemy, damage, intensity);
			}
		}
	}

	public void OnTriggerShockDamage(Monster attacker, Monster target, float intensity)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			if (CheckUnique(passiveSkill))
			{
				passiveSkill.OnTriggerShockDamage(attacker, target, intensity);
			}
		}
	}

	/// <summary>
	/// Sums bonuses from living allies' passives with uniqueness filtering. The list is not cleared
	/// here.
	/// </summary>
	public float GetShockBaseDamageBonus()
	{
		float shockBonusDamage = 0f;
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(monster);
		foreach (Monster item in alliedMonsters)
		{
			if (item.IsDead())
			{
				continue;
			}
			foreach (PassiveSkill passiveSkill in item.SkillManager.Passives)
			{
				if (CheckUnique(passiveSkill))
				{
					shockBonusDamage += passiveSkill.AllyGetShockBonusDamage();
				}
			}
		}
		return shockBonusDamage;
	}

	public void OnEnemyDeath(Monster enemy)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnEnemyDeath(monster, enemy);
		}
	}

	public int GetAdditionalDebuffStackCount(BuffManager.DebuffType type, Monster source)
	{
		int additionalStacks = 0;
		foreach (PassiveSkill passiveSkill in Passives)
		{
			additionalStacks += passiveSkill.GetAdditionalDebuffStackCountIncrease(monster, source, type);
		}
		return additionalStacks;
	}

	public int GetAdditionalBuffStackCount(BuffManager.BuffType type, Monster source)
	{
		int additionalStacks = 0;
		foreach (PassiveSkill passiveSkill in Passives)
		{
			additionalStacks += passiveSkill.GetAdditionalBuffStackCountIncrease(monster, source, type);
		}
		return additionalStacks;
	}

	/// <summary>
	/// Starts at 1 and adds own passive modifiers, aura modifiers from other living allies, and
	/// modifiers from living opposite monsters. It then scales by debuffMultiplicator when either
	/// element is Debuff and floors at 0.1. For example, +0.5, -0.2 and +0.1 give 1.4, and a
	/// debuffMultiplicator of 0.5 makes that 0.7.
	/// </summary>
	public float GetDamageMultiplier(EElement element, EElement type, EElement ignoreResistance = EElement.NoElement)
	{
		float damageMultiplier = 1f;
		foreach (PassiveSkill passiveSkill in Passives)
		{
			damageMultiplier += passiveSkill.GetElementalModifier(monster, element, type, ignoreResistance);
		}
		// Ally contributions are skipped entirely when the allied list is null.
		if (CombatController.Instance.GetAlliedMonsters(monster) != null)
		{
			foreach (Monster item in CombatController.Instance.GetAlliedMonsters(monster))
			{
				if (!(item == monster) && !item.IsDead())
				{
					foreach (PassiveSkill allyPassive in item.SkillManager.Passives)
					{
						if (allyPassive.IsAura)
						{
							damageMultiplier += allyPassive.GetElementalModifier(monster, element, type, ignoreResistance);
						}
					}
				}
			}
		}
		foreach (Monster enemy in CombatController.Instance.GetOppositeMonsters(monster))
		{
			if (enemy.IsDead())
			{
				continue;
			}
			foreach (PassiveSkill enemyPassive in enemy.SkillManager.Passives)
			{
				damageMultiplier += enemyPassive.GetEnemyElementalModifier(enemy, monster, element, type);
			}
		}
		if (type == EElement.Debuff || element == EElement.Debuff)
		{
			damageMultiplier *= monster.CurrentStats.debuffMultiplicator;
		}
		// The floor keeps the multiplier positive; a sum of -0.3 returns 0.1.
		return Mathf.Max(damageMultiplier, 0.1f);
	}

	/// <summary>
	/// The first passive that reports an element other than NoElement decides the result.
	/// </summary>
	public EElement GetIgnoreElement(ActionDamage action)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			EElement ignoreElement = passiveSkill.GetIgnoreElement(action);
			if (ignoreElement != EElement.NoElement)
			{
				return ignoreElement;
			}
		}
		return EElement.NoElement;
	}

	/// <summary>
	/// Additive total. Ally contributions count only while GameStateManager reports combat.
	/// </summary>
	public float GetManaModifier(BaseAction action)
	{
		float manaModifier = 0f;
		foreach (PassiveSkill passiveSkill in Passives)
		{
			manaModifier += passiveSkill.GetManaModifier(action, monster);
		}
		if (GameStateManager.Instance.IsCombat())
		{
			foreach (Monster item in CombatController.Instance.GetAlliedMonsters(monster))
			{
				if (item.IsDead())
				{
					continue;
				}
				foreach (PassiveSkill allyPassive in item.SkillManager.Passives)
				{
					manaModifier += allyPassive.GetAllyManaModifier(action, item, monster);
				}
			}
		}
		return manaModifier;
	}

	/// <summary>
	/// Multiplicative, starting at 1, so factors of 1.2 and 1.5 give 1.8. Aura factors from other
	/// allies apply only during combat.
	/// </summary>
	public float GetEquipmentStatMultiplier(Equipment equipment, EStat stat)
	{
		float statMultiplier = 1f;
		foreach (PassiveSkill passiveSkill in Passives)
		{
			statMultiplier *= passiveSkill.GetEquipmentStatMultiplier(monster, equipment, stat);
		}
		if (GameStateManager.Instance.IsCombat())
		{
			foreach (Monster item in CombatController.Instance.GetAlliedMonsters(monster))
			{
				if (!(monster == item))
				{
					foreach (PassiveSkill allyPassive in item.SkillManager.Passives)
					{
						if (allyPassive.IsAura)
						{
							statMultiplier *= allyPassive.GetEquipmentStatMultiplier(monster, equipment, stat);
						}
					}
				}
			}
		}
		return statMultiplier;
	}

	public float GetPotionMultiplier()
	{
		float potionMultiplier = 1f;
		foreach (PassiveSkill passiveSkill in Passives)
		{
			potionMultiplier *= passiveSkill.GetPotionMultiplier();
		}
		return potionMultiplier;
	}

	/// <summary>
	/// True when the combined multiplier is above 1, with no ignored element, so ally and enemy
	/// modifiers affect the answer.
	/// </summary>
	public bool HasWeakness(EElement element, EElement attackType)
	{
		return GetDamageMultiplier(element, attackType) > 1f;
	}

	/// <summary>
	/// Factors multiply, so a factor of 1 leaves the result unchanged.
	/// </summary>
	public float GetEnemyBleedMultiplier()
	{
		float bleedMultiplier = 1f;
		foreach (PassiveSkill passiveSkill in Passives)
		{
			bleedMultiplier *= passiveSkill.GetEnemyBleedMultiplier();
		}
		return bleedMultiplier;
	}

	public void OnEnemyBleed(Monster enemy, int damage)
	{
		foreach (PassiveSkill passiveSkill in Passives)
		{
			passiveSkill.OnEnemyBleed(monster, enemy, damage);
		}
	}

	/// <summary>
	/// Notifies living allies' passives that this monster was revived, passing each ally as owner.
	/// </summary>
	public void OnRevive(ActionRevive reviveAction)
	{
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(monster);
		foreach (Monster item in alliedMonsters)
		{
			if (item.IsDead())
			{
				continue;
			}
			foreach (PassiveSkill passiveSkill in item.SkillManager.Passives)
			{
				passiveSkill.OnAllyRevive(item, monster, reviveAction);
			}
		}
	}

	public void OnRegenerationTrigger(float intensity)
	{
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(monster);
		foreach (Monster item in alliedMonsters)
		{
			if (item.IsDead())
			{
				continue;
			}
			foreach (PassiveSkill passiveSkill in item.SkillManager.Passives)
			{
				if (CheckUnique(passiveSkill))
				{
					passiveSkill.OnAllyRegenerationTrigger(monster, intensity);
				}
			}
		}
		CombatController.Instance.UniqueTrigger.Clear();
	}

	/// <summary>
	/// Counts learned passives (excluding base and shift passives) plus all entries of Actions and
	/// ParentActions. With 2 actions, 1 parked parent and 3 learned passives, the result is 6.
	/// </summary>
	public int GetSkillCount()
	{
		int learnedPassiveCount = 0;
		foreach (PassiveSkill passiveSkill in Passives)
		{
			if (!BaseSkills.Contains(passiveSkill.gameObject) && LightSkill != passiveSkill.gameObject && DarkSkill != passiveSkill.gameObject)
			{
				learnedPassiveCount++;
			}
		}
		return learnedPassiveCount + Actions.Count + ParentActions.Count;
	}

	/// <summary>
	/// Expected total of skills plus points: level, minus 1 without a skill potion, plus the number
	/// of base prefabs carrying a BaseAction. Level 10 with no potion and 2 base actions gives 9 +
	/// 2 = 11, and 12 with a potion.
	/// </summary>
	public int GetSupposedSkillCount(int level, bool skillPotion)
	{
		int supposedSkillCount = level + ((!skillPotion) ? (-1) : 0);
		foreach (GameObject baseSkill in BaseSkills)
		{
			if (baseSkill.GetComponent<BaseAction>() != null)
			{
				supposedSkillCount++;
			}
		}
		return supposedSkillCount;
	}

	public void SaveGame(MonsterSaveGameData saveGameData)
	{
		saveGameData.SkillPoints = SkillPoints;
		saveGameData.UsedSkillPotion = UsedSkillPotion;
		StoreSkillData(saveGameData.Actions, saveGameData.ParentActions, saveGameData.PassivesEntries);
	}

	/// <summary>
	/// Actions and ParentActions are saved as IDs in list order. Passives come from learned tree
	/// entries, not from Passives, so a passive with no learned entry is not saved. Each saved
	/// entry records the tree index, its occurrence among same-ID entries in that tree, and
	/// OccurenceNr -1.
	/// </summary>
	public void StoreSkillData(List<int> actions, List<int> parentActions, List<PassiveSkillEntry> passives)
	{
		actions.Clear();
		parentActions.Clear();
		passives.Clear();
		foreach (BaseAction action in Actions)
		{
			actions.Add(action.ID);
		}
		foreach (BaseAction parentAction in ParentActions)
		{
			parentActions.Add(parentAction.ID);
		}
		for (int i = 0; i < SkillTrees.Length; i++)
		{
			SkillTree skillTree = SkillTrees[i];
			// Resetting per tree makes the occurrence count relative to a single tree.
			passiveOccurances.Clear();
			for (int j = 0; j < SkillTree.TierCount; j++)
			{
				List<SkillTreeEntry> skillsByTier = skillTree.GetSkillsByTier(j);
				foreach (SkillTreeEntry skillTreeEntry in skillsByTier)
				{
					if (!(skillTreeEntry.Skill is PassiveSkill))
					{
						continue;
					}
					// The count is read before incrementing, so the first entry with an ID gets 0.
					// If ID 7 appears in tiers 0 and 2 and only the tier-2 entry is learned, the
					// saved occurrence is 1.
					int occurrence = (passiveOccurances.ContainsKey(skillTreeEntry.Skill.ID) ? passiveOccurances[skillTreeEntry.Skill.ID] : 0);
					if (skillTreeEntry.Learned)
					{
						PassiveSkillEntry item;
						item.OccurenceNr = -1;
						item.SkillId = skillTreeEntry.Skill.ID;
						item.SkillTreeNr = i;
						item.SkillTreeOccurence = occurrence;
						passives.Add(item);
					}
					// Every passive entry is counted, learned or not, so an entry's occurrence
					// does not depend on which other entries are learned.
					if (occurrence == 0)
					{
						passiveOccurances.Add(skillTreeEntry.Skill.ID, 1);
					}
					else
					{
						passiveOccurances[skillTreeEntry.Skill.ID]++;
					}
				}
			}
		}
	}

	public void LoadGame(MonsterSaveGameData saveGameData)
	{
		SkillPoints = saveGameData.SkillPoints;
		UsedSkillPotion = saveGameData.UsedSkillPotion;
		LoadSkillData(saveGameData.Actions, saveGameData.ParentActions, saveGameData.PassivesEntries);
	}

	/// <summary>
	/// Rebuilds from scratch. Base passives are re-added directly, while actions return only
	/// through their saved IDs.
	/// </summary>
	public void LoadSkillData(List<int> actions, List<int> parentActions, List<PassiveSkillEntry> passives)
	{
		Actions.Clear();
		ParentActions.Clear();
		Passives.Clear();
		int supposedSkillCount = GetSupposedSkillCount(monster.Level, UsedSkillPotion);
		foreach (GameObject baseSkill in BaseSkills)
		{
			PassiveSkill basePassive = baseSkill.GetComponent<PassiveSkill>();
			if (basePassive != null)
			{
				Passives.Add(basePassive);
			}
		}
		int savedSkillCount = passives.Count + actions.Count + parentActions.Count;
		// If the save holds more skills than the expected total, nothing is restored and every
		// point is refunded. Otherwise the remainder becomes points. For example, an expected
		// total of 11 with 10 saved skills gives 1 point, plus 1 more for each entry that cannot
		// be matched.
		if (savedSkillCount <= supposedSkillCount)
		{
			SkillPoints = supposedSkillCount - savedSkillCount;
			foreach (PassiveSkillEntry passiveEntry in passives)
			{
				LearnPassiveFromSavegame(passiveEntry);
			}
			foreach (int action in actions)
			{
				LearnActiveFromSavegame(Actions, GameController.Instance.WorldData.GetReferenceable<BaseAction>(action));
			}
			foreach (int parentAction in parentActions)
			{
				LearnActiveFromSavegame(ParentActions, GameController.Instance.WorldData.GetReferenceable<BaseAction>(parentAction));
			}
		}
		else
		{
			SkillPoints = supposedSkillCount;
		}
		// Runs after restoring, so entries without prerequisites and orphaned parents are
		// corrected.
		ValidateSkillTree();
	}

	/// <summary>
	/// The first entry in any tree referencing the action is marked learned and the action added to
	/// the given list. If no entry matches, a point is refunded instead.
	/// </summary>
	protected void LearnActiveFromSavegame(List<BaseAction> list, BaseAction action)
	{
		SkillTree[] skillTrees = SkillTrees;
		foreach (SkillTree skillTree in skillTrees)
		{
			for (int j = 0; j < SkillTree.TierCount; j++)
			{
				List<SkillTreeEntry> skillsByTier = skillTree.GetSkillsByTier(j);
				foreach (SkillTreeEntry skillTreeEntry in skillsByTier)
				{
					if (skillTreeEntry.Skill == action)
					{
						skillTreeEntry.Learned = true;
						list.Add(action);
						return;
					}
				}
			}
		}
		SkillPoints++;
	}

	/// <summary>
	/// OccurenceNr 0 or above counts same-ID entries across tiers 0 to 2 of every tree in order. A
	/// negative value uses SkillTreeNr with the per-tree occurrence that StoreSkillData writes. An
	/// unmatched entry, or a tree index beyond the array, refunds a point.
	/// </summary>
	protected void LearnPassiveFromSavegame(PassiveSkillEntry passive)
	{
		int occurrence = 0;
		if (passive.OccurenceNr >= 0)
		{
			SkillTree[] skillTrees = SkillTrees;
			foreach (SkillTree skillTree in skillTrees)
			{
				for (int j = 0; j < 3; j++)
				{
					List<SkillTreeEntry> skillsByTier = skillTree.GetSkillsByTier(j);
					foreach (SkillTreeEntry skillTreeEntry in skillsByTier)
					{
						if (skillTreeEntry.Skill != null && skillTreeEntry.Skill.ID == passive.SkillId)
						{
							if (occurrence == passive.OccurenceNr)
							{
								skillTreeEntry.Learned = true;
								Passives.Add(GameController.Instance.WorldData.GetReferenceable<PassiveSkill>(passive.SkillId));
								return;
							}
							occurrence++;
						}
					}
				}
			}
		}
		else if (passive.SkillTreeNr < SkillTrees.Length)
		{
			SkillTree savedTree = SkillTrees[passive.SkillTreeNr];
			for (int k = 0; k < SkillTree.TierCount; k++)
			{
				List<SkillTreeEntry> savedTreeTierSkills = savedTree.GetSkillsByTier(k);
				foreach (SkillTreeEntry savedTreeEntry in savedTreeTierSkills)
				{
					if (savedTreeEntry.Skill != null && savedTreeEntry.Skill.ID == passive.SkillId)
					{
						if (occurrence == passive.SkillTreeOccurence)
						{
							savedTreeEntry.Learned = true;
							Passives.Add(GameController.Instance.WorldData.GetReferenceable<PassiveSkill>(passive.SkillId));
							return;
						}
						occurrence++;
					}
				}
			}
		}
		SkillPoints++;
	}

	/// <summary>
	/// The parameters shadow the Actions property. It returns false at the first saved action found
	/// in neither action list, or the first passive entry that HasPassiveSkillEntry rejects.
	/// </summary>
	public bool HasAllSkills(List<int> Actions, List<PassiveSkillEntry> PassivesEntries)
	{
		foreach (int action in Actions)
		{
			BaseAction referenceable = GameController.Instance.WorldData.GetReferenceable<BaseAction>(action);
			if (!monster.SkillManager.Actions.Contains(referenceable) && !monster.SkillManager.ParentActions.Contains(referenceable))
			{
				return false;
			}
		}
		foreach (PassiveSkillEntry passive in PassivesEntries)
		{
			if (!monster.SkillManager.HasPassiveSkillEntry(passive))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Only checks that the tree at SkillTreeNr has an entry with this ID at the given occurrence;
	/// it does not look at Learned.
	/// </summary>
	public bool HasPassiveSkillEntry(PassiveSkillEntry passive)
	{
		int occurrence = 0;
		if (passive.SkillTreeNr < SkillTrees.Length)
		{
			SkillTree skillTree = SkillTrees[passive.SkillTreeNr];
			for (int i = 0; i < SkillTree.TierCount; i++)
			{
				List<SkillTreeEntry> skillsByTier = skillTree.GetSkillsByTier(i);
				foreach (SkillTreeEntry skillTreeEntry in skillsByTier)
				{
					if (skillTreeEntry.Skill != null && skillTreeEntry.Skill.ID == passive.SkillId)
					{
						if (occurrence == passive.SkillTreeOccurence)
						{
							return true;
						}
						occurrence++;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// First unlearns, with a refund, each learned entry in tier 1 or higher that lacks its
	/// prerequisite in the tier below. Then it moves back into Actions every parked parent that no
	/// longer has a child in either action list.
	/// </summary>
	protected void ValidateSkillTree()
	{
		SkillTree[] skillTrees = SkillTrees;
		foreach (SkillTree skillTree in skillTrees)
		{
			for (int j = 1; j < SkillTree.TierCount; j++)
			{
				List<SkillTreeEntry> skillsByTier = skillTree.GetSkillsByTier(j);
				foreach (SkillTreeEntry skillTreeEntry in skillsByTier)
				{
					if (skillTreeEntry.Learned && !skillTree.HasPrerequisiteSkill(skillTreeEntry.Skill, j - 1))
					{
						UnlearnSkill(skillTreeEntry);
					}
				}
			}
		}
		// Walking backwards keeps the indices still to be visited valid after RemoveAt.
		for (int parentIndex = ParentActions.Count - 1; parentIndex >= 0; parentIndex--)
		{
			BaseAction baseAction = ParentActions[parentIndex];
			bool hasChild = false;
			foreach (BaseAction action in Actions)
			{
				if (action.ParentAction == baseAction)
				{
					hasChild = true;
					break;
				}
			}
			// A parent whose upgrade has itself been upgraded finds that child in ParentActions,
			// so this list is searched too.
			foreach (BaseAction parentAction in ParentActions)
			{
				if (parentAction.ParentAction == baseAction)
				{
					hasChild = true;
					break;
				}
			}
			if (!hasChild)
			{
				ParentActions.RemoveAt(parentIndex);
				// The restored parent is appended to the end of Actions, not placed back at its
				// old index.
				Actions.Add(baseAction);
			}
		}
	}
}
