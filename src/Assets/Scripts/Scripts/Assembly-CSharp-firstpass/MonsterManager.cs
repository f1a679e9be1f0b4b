/*
 * Keeps the player's monster roster in three lists: Active (the party, filled up to six by
 * AddMonsterByPrefab), Inactive and FarmMonsters, with every instance parented under one
 * persistent root object. AddMonsterByPrefab handles new, evolved and loaded monsters alike: it
 * instantiates the monster, parents it, chooses its list slot, initialises skills and reports the
 * hatch to ProgressManager. Save and load use a combined index in which 0 to 5 address Active and
 * 6 upward address Inactive, so GetMonsterIndex and GetMonsterByIndex must stay mirror images.
 * Removal and evolution also update the player's follower through PlayerController.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class MonsterManager : MonoBehaviour
{
    public List<Monster> Active { get; private set; }
    public List<Monster> Inactive { get; private set; }
    public List<Monster> FarmMonsters { get; private set; }
    public GameObject DefaultWeapon;

    /// <summary>
    /// Created in Awake and marked DontDestroyOnLoad, so monsters parented to it survive scene
    /// changes until Clear destroys them.
    /// </summary>
    protected GameObject MonsterRoot;

    public Monster Familiar { get; set; }
    /// <summary>
    /// Farm monsters are not counted; the Has... scans below walk the combined index from 0 to
    /// TotalCount-1 on this basis.
    /// </summary>
    public int TotalCount { get { return this.Active.Count + this.Inactive.Count; } }
    public Monster RecentlyAddedMonster { get; protected set; }

    private void Awake()
    {
        this.Active = new List<Monster>();
        this.Inactive = new List<Monster>();
        this.FarmMonsters = new List<Monster>();

        this.MonsterRoot = new GameObject("PlayerMonsters");
        GameObject.DontDestroyOnLoad(this.MonsterRoot);
    }

    public int GetHighestLevel()
    {
        // Starts at 1, so an empty roster reports level 1. Farm monsters are not considered.
        int highestLevel = 1;

        foreach (Monster monster in this.Active)
            if (monster.Level > highestLevel)
                highestLevel = monster.Level;

        foreach (Monster monster in this.Inactive)
            if (monster.Level > highestLevel)
                highestLevel = monster.Level;

        return highestLevel;
    }

    public int GetHighestHatchableLevel()
    {
        int highestLevel = this.GetHighestLevel();
        // The hatch level trails the best monster by an amount that grows with level: 40 gives 37,
        // 20 gives 18, 5 gives 4, and 3 or less is returned unchanged.
        if (highestLevel > 32)
        {
            highestLevel -= 3;
        }
        else if (highestLevel > 11)
        {
            highestLevel -= 2;
        }
        else if (highestLevel > 3)
        {
            highestLevel--;
        }
       
        return highestLevel;
    }

    public Monster AddMonsterByPrefab(GameObject monsterPrefab, EShift shift, bool loadingSaveGame = false, Monster evolveFromMonster = null, bool isFarm = false)
    {
        // Every path through this method ends with the instance deactivated, registered with
        // ProgressManager and stored in RecentlyAddedMonster.
        GameObject monsterInstance = GameObject.Instantiate<GameObject>(monsterPrefab);
        Monster newMonster = monsterInstance.GetComponent<Monster>();

        newMonster.BelongsToPlayer = true;
        newMonster.IsKeeperMonster = true;
        newMonster.transform.SetParent(this.MonsterRoot.transform, false);

        // Only a live add into an empty party makes the monster the familiar; LoadGame restores
        // the familiar from the saved index instead.
        if (!loadingSaveGame)
        {
            if (this.Active.Count == 0)
            {
                this.Familiar = newMonster;
            }
        }

        FlyingAbility flyingAbility = newMonster.ExploreAction.GetComponent<FlyingAbility>();
        if (flyingAbility != null && flyingAbility.IsImprovedFlying)
        {
            ProgressManager.Instance.SetBool("AcquiredImprovedFlyingMonster", true);
        }

        if (evolveFromMonster != null)
        {
            // An evolved monster takes its predecessor's exact slot, in Active if it is found
            // there and otherwise in Inactive, so party order and the combined save index stay
            // unchanged.
            int evoIndex = this.Active.IndexOf(evolveFromMonster);

            // Account achievement
            if (GameController.Instance.WorldData.GetReferenceable(evolveFromMonster.ID).GetComponent<Monster>().Name == "Ninki")
                ProgressManager.Instance.SetBool("EvolvedNinkiNanka", true);

            if (evoIndex >= 0)
            {
                this.Active.RemoveAt(evoIndex);
                this.Active.Insert(evoIndex, newMonster);
            }
            else
            {
                evoIndex = this.Inactive.IndexOf(evolveFromMonster);
                this.Inactive.RemoveAt(evoIndex);
                this.Inactive.Insert(evoIndex, newMonster);
            }

            // Level and experience are copied, so evolving keeps progress. A custom name carries
            // over, while an uncustomised one keeps the new prefab's name.
            newMonster.SetLevel(evolveFromMonster.Level);
            newMonster.CurrentExp = evolveFromMonster.CurrentExp;

            if (evolveFromMonster.CustomName)
            {
                newMonster.Name = evolveFromMonster.Name;
                newMonster.CustomName = true;
            }

            // A used skill potion carries over as the flag plus one extra skill point on the new
            // monster.
            if (evolveFromMonster.SkillManager.UsedSkillPotion)
            {
                newMonster.SkillManager.UsedSkillPotion = true;
                newMonster.SkillManager.SkillPoints++;
            }

            // transfer equipment
            newMonster.Equipment.Equip(evolveFromMonster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon), EquipmentManager.EquipmentSlot.Weapon);
            newMonster.Equipment.Equip(evolveFromMonster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon2), EquipmentManager.EquipmentSlot.Weapon2);
            newMonster.Equipment.Equip(evolveFromMonster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie1), EquipmentManager.EquipmentSlot.Accessorie1);
            newMonster.Equipment.Equip(evolveFromMonster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie2), EquipmentManager.EquipmentSlot.Accessorie2);
            newMonster.Equipment.Equip(evolveFromMonster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie3), EquipmentManager.EquipmentSlot.Accessorie3);
            newMonster.Equipment.Equip(evolveFromMonster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie4), EquipmentManager.EquipmentSlot.Accessorie4);

            // transfer recently used foods
            for (int i = evolveFromMonster.RecentMeals.Count - 1; i >= 0; i--)
                newMonster.Feed(evolveFromMonster.RecentMeals[i]);

            // If the evolving monster was the follower, the follower switches to the new instance
            // so it does not keep pointing at the replaced one.
            if (PlayerController.Instance.Follower.Monster == evolveFromMonster)
                PlayerController.Instance.Follower.SwitchMonster(newMonster);
            
            // This copies the old shift before skills exist, but the shift argument applied after
            // InitSkills decides the final value.
            newMonster.SetShift(evolveFromMonster.Shift);
        }
        else
        {
            // New hatchlings start at GetHighestHatchableLevel and carry the default weapon.
            newMonster.SetLevel(this.GetHighestHatchableLevel());
            newMonster.Equipment.Equip(this.DefaultWeapon.GetComponent<Equipment>(), EquipmentManager.EquipmentSlot.Weapon);

            // Farm monsters bypass the party lists. In story mode, a live add to a party of one
            // goes in front of the existing monster, and a live add to a party of two goes into
            // the middle slot. Otherwise the monster fills the party up to six and then overflows
            // to Inactive.
            if (isFarm)
            {
                this.FarmMonsters.Add(newMonster);
            }
            else if (this.Active.Count == 1 && GameController.Instance.IsStoryMode && !loadingSaveGame)
            {
                this.Active.Insert(0, newMonster);
            }
            else if (this.Active.Count == 2 && GameController.Instance.IsStoryMode && !loadingSaveGame)
            {
                this.Active.Insert(1, newMonster);
            }
            else if (this.Active.Count < 6)
            {
                this.Active.Add(newMonster);
            }
            else
            {
                this.Inactive.Add(newMonster);
            }
        }

        // Skills are set up only after level and equipment are final; the flag is false while
        // loading, and LoadGame applies the saved data afterwards.
        newMonster.SkillManager.InitSkills(!loadingSaveGame);
        newMonster.SetShift(shift); // again, for skill changes from an evolve, we wait until we have initialized the skills
        monsterInstance.SetActive(false);

        this.RecentlyAddedMonster = newMonster;

        ProgressManager.Instance.HatchMonster(newMonster);

        return newMonster;
    }

    /// <summary>
    /// Swaps two monsters wherever they sit, including across Active and Inactive, because each
    /// list is scanned on its own.
    /// </summary>
    public void SwitchMonsters(Monster monster1, Monster monster2)
    {
        for (int i = 0; i < this.Active.Count; ++i)
        {
            if (this.Active[i] == monster1)
            {
                this.Active[i] = monster2;
            }
            else if (this.Active[i] == monster2)
            {
                this.Active[i] = monster1;
            }
        }

        for (int i = 0; i < this.Inactive.Count; ++i)
        {
            if (this.Inactive[i] == monster1)
            {
                this.Inactive[i] = monster2;
            }
            else if (this.Inactive[i] == monster2)
            {
                this.Inactive[i] = monster1;
            }
        }
    }

    public void Remove(Monster monster, bool changeFollower = true)
    {
        if (this.Active.Contains(monster))
        {
            this.Active.Remove(monster);

            // Removing a party member pulls the first reserve monster to the end of Active, so the
            // party stays filled while reserves exist.
            if (this.Inactive.Count > 0)
            {
                this.Active.Add(this.Inactive[0]);
                this.Inactive.RemoveAt(0);
            }
        }
        else if (this.Inactive.Contains(monster))
        {
            this.Inactive.Remove(monster);
        }
        else
        {
            this.FarmMonsters.Remove(monster);
        }

        // When the removed monster was the follower or the queued next follower, that role moves
        // to the first party monster.
        if (changeFollower)
        {
            if (PlayerController.Instance.Follower.Monster == monster)
            {
                PlayerController.Instance.Follower.SwitchMonster(PlayerController.Instance.Monsters.Active[0]);
            }
            else if (PlayerController.Instance.Follower.NextMonster == monster)
            {
                PlayerController.Instance.Follower.NextMonster = PlayerController.Instance.Monsters.Active[0];
            }
        }
    }

    /// <summary>
    /// Clears all monsters, this should only be used when exiting to menu
    /// </summary>
    public void Clear()
    {
        // GameObjects are destroyed before the lists are emptied, and the familiar reference is
        // dropped as well.
        foreach (Monster monster in this.Active)
            GameObject.Destroy(monster.gameObject);

        foreach (Monster monster in this.Inactive)
            GameObject.Destroy(monster.gameObject);

        foreach (Monster monster in this.FarmMonsters)
            GameObject.Destroy(monster.gameObject);

        this.Active.Clear();
        this.Inactive.Clear();
        this.FarmMonsters.Clear();
        this.Familiar = null;
    }

    public Monster GetActiveMonster(int index)
    {
        // Only indices at or past Count return null; the index must not be negative.
        if (index < this.Active.Count)
        {
            return this.Active[index];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// dir is either -1 (previous) or 1 (next)
    /// </summary>
    public Monster GetNextMonster(Monster current, int dir)
    {
        // Wraps in both directions: with 4 active monsters, index 3 plus 1 gives 0, and index 0
        // minus 1 gives 3. A monster not in Active has index -1, so next yields the first monster
        // and previous yields the last.
        int newIndex = this.Active.IndexOf(current) + dir;
        if (newIndex < 0)
            newIndex = this.Active.Count - 1;
        if (newIndex >= this.Active.Count)
            newIndex = 0;

        return this.Active[newIndex];
    }

    /// <summary>
    /// first 6 entries in Active, the rest in inactive, offset by 6
    /// </summary>
    public Monster GetMonsterByIndex(int index)
    {
        // For example, index 8 reads Inactive[2].
        if (index >= 6)
        {
            return this.Inactive[index - 6];
        }
        else
        {
            return this.Active[index];
        }
    }
    private int GetMonsterIndex(Monster monster)
    {
        // Returns -1 for a monster in neither list, such as a farm monster.
        int index = this.Active.IndexOf(monster);
        if (index == -1 && this.Inactive.Contains(monster))
            index = this.Inactive.IndexOf(monster) + 6;
        return index;
    }

    /// <summary>
    /// Each list is written in order, so list positions are what the combined indices refer to on
    /// load.
    /// </summary>
    public void SaveGame(SaveGameData saveGameData)
    {
        foreach (Monster monster in this.Active)
        {
            MonsterSaveGameData data = new MonsterSaveGameData();
            monster.SaveGame(data);

            saveGameData.ActiveMonster.Add(data);
        }

        foreach (Monster monster in this.Inactive)
        {
            MonsterSaveGameData data = new MonsterSaveGameData();
            monster.SaveGame(data);

            saveGameData.InactiveMonster.Add(data);
        }

        foreach (Monster monster in this.FarmMonsters)
        {
            MonsterSaveGameData data = new MonsterSaveGameData();
            monster.SaveGame(data);

            saveGameData.FarmMonsters.Add(data);
        }

        // Both indices use the 0-5 / 6+ scheme; -1 is stored when the monster is in neither Active
        // nor Inactive.
        saveGameData.FamiliarIndex = this.GetMonsterIndex(this.Familiar);
        saveGameData.SelectedIndex = this.GetMonsterIndex(PlayerController.Instance.Follower.Monster);
    }

    public void LoadGame(SaveGameData saveGameData)
    {
        // Loading passes loadingSaveGame as true, so no familiar is assigned during the adds and
        // story-mode insertion is skipped. Whether a monster lands in Active or Inactive still
        // follows the six-slot rule in AddMonsterByPrefab.
        this.Active.Clear();
        this.Inactive.Clear();
        this.FarmMonsters.Clear();

        foreach (MonsterSaveGameData data in saveGameData.ActiveMonster)
        {
            Referenceable referenceable = GameController.Instance.WorldData.GetReferenceable<Monster>(data.ID);
            Monster monster = this.AddMonsterByPrefab(referenceable.gameObject, EShift.Normal, true).GetComponent<Monster>();
            monster.LoadGame(data);
        }

        foreach (MonsterSaveGameData data in saveGameData.InactiveMonster)
        {
            Referenceable referenceable = GameController.Instance.WorldData.GetReferenceable<Monster>(data.ID);
            Monster monster = this.AddMonsterByPrefab(referenceable.gameObject, EShift.Normal, true).GetComponent<Monster>();

            monster.LoadGame(data);
        }

        // A null FarmMonsters list is tolerated, so saves without farm data still load.
        if (saveGameData.FarmMonsters != null)
            foreach (MonsterSaveGameData data in saveGameData.FarmMonsters)
            {
                Referenceable referenceable = GameController.Instance.WorldData.GetReferenceable<Monster>(data.ID);
                Monster monster = this.AddMonsterByPrefab(referenceable.gameObject, EShift.Normal, true, null, true).GetComponent<Monster>();

                monster.LoadGame(data);
            }

        this.Familiar = this.GetMonsterByIndex(saveGameData.FamiliarIndex);
        // A negative SelectedIndex falls back to the familiar's slot.
        Monster selectedMonster = saveGameData.SelectedIndex >= 0 ? this.GetMonsterByIndex(saveGameData.SelectedIndex) : this.GetMonsterByIndex(saveGameData.FamiliarIndex);
        PlayerController.Instance.Follower.Monster = selectedMonster;
        PlayerController.Instance.Follower.SetVisuals(selectedMonster);
    }

    public bool HasHatchedMonster(Monster monster)
    {
        var database = ProgressManager.Instance.MonsterDatabase;
        // Returns the Hatched flag of the first database entry whose MonsterId matches; unknown
        // IDs give false.
        for (int i = 0, count = database.Count; i != count; ++i)
        {
            if (database[i].MonsterId == monster.ID)
                return database[i].Hatched;
        }

        return false;
    }

    public int CountHatchedMonsterTypes()
    {
        var database = ProgressManager.Instance.MonsterDatabase;
        int hatchedMonsterCount = 0;
        for (int i = 0, count = database.Count; i != count; ++i)
        {
            if (database[i].Hatched)
                hatchedMonsterCount++;
        }

        return hatchedMonsterCount;
    }

    public bool HasHatchedAnyMonsters()
    {
        var database = ProgressManager.Instance.MonsterDatabase;
        // Starts at entry 4, so the first four database entries never count.
        for (int i = 4, count = database.Count; i < count; ++i)
        {
            if (database[i].Hatched)
                return true;
        }

        return false;
    }

    public bool HasAnyShiftedMonsters()
    {
        GameController controller = GameController.Instance;
        MonsterManager monsterManager = PlayerController.Instance.Monsters;

        // Walks the combined index from 0 to TotalCount-1 and stops at the first monster whose
        // shift is not Normal.
        for (int i = 0, count = this.TotalCount; i != count; ++i)
        {
            Monster monster = this.GetMonsterByIndex(i);
            if (monster != null && monster.Shift != EShift.Normal)
                return true;
        }

        return false;
    }

    public bool HasAnyEvolvedMonsters()
    {
        GameController controller = GameController.Instance;
        MonsterManager monsterManager = PlayerController.Instance.Monsters;

        // Uses the same walk as HasAnyShiftedMonsters, stopping at the first evolved monster.
        for (int i = 0, count = this.TotalCount; i != count; ++i)
        {
            Monster monster = this.GetMonsterByIndex(i);
            if (monster != null && monster.IsEvolved)
                return true;
        }

        return false;
    }
}
