/*
 * Holds five tiers of skill prefabs assigned in the inspector. In Awake, each tier is wrapped in
 * SkillTreeEntry objects that pair the prefab's BaseSkill with a Learned flag. Tier indices 0–4
 * map to Tier1–Tier5, and any other index falls back to tier 1. HasPrerequisiteSkill and
 * HasNextLevelSkill walk these entry lists, using BaseAction.ParentAction links and Learned flags
 * to decide whether a skill can be taken and whether something follows it. The entry lists exist
 * only after Awake, so queries before then see null.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillTree : MonoBehaviour
{
    public static int TierCount = 5;

    public List<GameObject> Tier1Skills;
    public List<GameObject> Tier2Skills;
    public List<GameObject> Tier3Skills;
    public List<GameObject> Tier4Skills;
    public List<GameObject> Tier5Skills;

    protected List<SkillTreeEntry> Tier1SkillEntries;
    protected List<SkillTreeEntry> Tier2SkillEntries;
    protected List<SkillTreeEntry> Tier3SkillEntries;
    protected List<SkillTreeEntry> Tier4SkillEntries;
    protected List<SkillTreeEntry> Tier5SkillEntries;

    // Use this for initialization
    void Awake()
    {
        // Building the entries in Awake makes them ready before any component's Start runs and
        // queries them.
        SetupSkillEntries(out Tier1SkillEntries, Tier1Skills);
        SetupSkillEntries(out Tier2SkillEntries, Tier2Skills);
        SetupSkillEntries(out Tier3SkillEntries, Tier3Skills);
        SetupSkillEntries(out Tier4SkillEntries, Tier4Skills);
        SetupSkillEntries(out Tier5SkillEntries, Tier5Skills);
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Entries keep the order and length of the prefab list. A null slot, or a prefab without a
    /// BaseSkill, still produces an entry whose Skill is null, so indices stay aligned between the
    /// two lists.
    /// </summary>
    void SetupSkillEntries(out List<SkillTreeEntry> skillEntries, List<GameObject> skills)
    {
        skillEntries = new List<SkillTreeEntry>();
        foreach (GameObject skill in skills)
        {
            BaseSkill skillToAdd = null;

            if (skill != null)
            {
                skillToAdd = skill.GetComponent<BaseSkill>();
            }

            SkillTreeEntry skillEntry = new SkillTreeEntry();
            skillEntry.Skill = skillToAdd;

            skillEntries.Add(skillEntry);
        }
    }

    /// <summary>
    /// Returns the lowest-index tier with at least one entry; if all five are empty it returns the
    /// empty tier 1 list.
    /// </summary>
    public List<SkillTreeEntry> GetFirstAvailableTier()
    {
        for (int i = 0; i < 5; i++)
        {
            if (GetSkillsByTier(i).Count > 0)
                return GetSkillsByTier(i);
        }

        return Tier1SkillEntries;
    }

    public List<SkillTreeEntry> GetSkillsByTier(int tier)
    {
        switch (tier)
        {
            case 0:
                return Tier1SkillEntries;
            case 1:
                return Tier2SkillEntries;
            case 2:
                return Tier3SkillEntries;
            case 3:
                return Tier4SkillEntries;
            case 4:
                return Tier5SkillEntries;
            default:
                // Out-of-range tiers, including negative ones, return tier 1 instead of failing.
                return Tier1SkillEntries;
        }
    }

    public List<GameObject> GetSkillGOsByTier(int tier)
    {
        switch (tier)
        {
            case 0:
                return Tier1Skills;
            case 1:
                return Tier2Skills;
            case 2:
                return Tier3Skills;
            case 3:
                return Tier4Skills;
            case 4:
                return Tier5Skills;
            default:
                return Tier1Skills;
        }
    }

    /// <summary>
    /// The list at index tier is treated as the prerequisite tier, and tier + 1 is read as the tier
    /// before it. An empty prerequisite tier means no prerequisite is needed.
    /// </summary>
    public bool HasPrerequisiteSkill(BaseSkill skill, int tier)
    {
        List<SkillTreeEntry> previousTier = GetSkillsByTier(tier);
        if (previousTier.Count == 0)
            return true;

        var baseAction = skill as BaseAction;
        // An action with a ParentAction needs that exact parent to be learned in the prerequisite
        // tier; no other learned entry counts.
        if (baseAction != null && baseAction.ParentAction != null)
        {
            foreach (SkillTreeEntry entry in previousTier)
            {
                var skillAction = entry.Skill as BaseAction;
                if (skillAction == null)
                    continue;

                if (skillAction == baseAction.ParentAction && entry.Learned)
                    return true;
            }

            return false;
        }

        // Otherwise it is enough for the first entry to be learned, or for any action in that tier
        // to be learned.
        if (previousTier[0].Learned)
            return true;

        foreach (SkillTreeEntry entry in previousTier)
        {
            if (entry.Skill is BaseAction && entry.Learned)
                return true;
        }

        // Checks for a learned action in the prerequisite tier that is the parent of some action
        // at tier + 1. For tier 4, tier + 1 hits the default case and reads tier 1.
        List<SkillTreeEntry> beforePreviousTier = GetSkillsByTier(tier + 1);
        foreach (SkillTreeEntry entry in previousTier)
        {
            var skillAction = entry.Skill as BaseAction;
            if (skillAction == null)
                continue;

            foreach (SkillTreeEntry childEntry in beforePreviousTier)
            {
                var childAction = childEntry.Skill as BaseAction;
                if (childAction == null)
                    continue;

                if (skillAction == childAction.ParentAction && entry.Learned)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Reports whether something follows skill at the given tier. It returns true if any action
    /// there names skill as its ParentAction. Otherwise it looks at the slot with the same index:
    /// true if that slot is empty or holds a PassiveSkill, false if it holds any other skill or the
    /// index is past the end. Skills that are not actions always return false.
    /// </summary>
    public bool HasNextLevelSkill(BaseSkill skill, int index, int tier)
    {
        var baseAction = skill as BaseAction;
        if (baseAction == null)
            return false;

        var skillList = GetSkillsByTier(tier);
        foreach (SkillTreeEntry entry in skillList)
        {
            var skillAction = entry.Skill as BaseAction;
            if (skillAction == null)
                continue;

            if (skillAction.ParentAction == baseAction)
                return true;
        }

        if (index >= skillList.Count)
            return false;

        if (skillList[index].Skill != null)
            return skillList[index].Skill is PassiveSkill;

        return true;
    }
}

/// <summary>
/// Data for one slot in a tier. Skill is null for empty slots, and Learned starts false until
/// something sets it.
/// </summary>
public class SkillTreeEntry
{
    public BaseSkill Skill { get; set; }
    public bool Learned { get; set; }

    void Start()
    {

    }

    void Update()
    {

    }
}
