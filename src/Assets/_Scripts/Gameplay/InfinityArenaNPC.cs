/*
 * Runs an endless arena run. Interact asks for confirmation, then StartArena clears used
 * consumables, sets CurrentLevel from the player's keeper rank, builds the monster pool and starts
 * a round of three random enemies whose summed difficulty falls within DifficultyRange. Start
 * registers this NPC with CombatController. FinishInfinityArena grants rewards only if
 * CurrentLevel went past the start level, and scales the item counts with the levels gained.
 * FinishArena then gives back used consumables before cleaning up combat.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfinityArenaNPC : Interactable
{
    [System.Serializable]
    public struct MonsterDefine
    {
        public GameObject Champion;
        public List<GameObject> MonsterList;
    }

    [System.Serializable]
    public struct RareRewardDefine
    {
        public EKeeperRank RequiredKeeperRank;
        public GameObject Reward;
    }

    public List<MonsterDefine> MonsterDefines;
    public List<RareRewardDefine> RareRewards;
    public MonsterEncounter Encounter;
    public List<GameObject> LowRewards;
    public List<GameObject> LowRewardsAdvanced;
	/// <summary>
	/// Bounds the summed DifficultyRating of the three enemies in one round; see
	/// DetermineRandomEnemy.
	/// </summary>
	public IntRange DifficultyRange = new IntRange(4,6);
    public EKeeperRank AdvancedRewardsRank = EKeeperRank.KeeperChampion;
    public int MaxReviveItems = 5;

	public int CurrentLevel { get; set; }
    public int ReviveItemsUsed { get; set; }

    protected List<InventoryItem> commonRewards = new List<InventoryItem>();
    protected List<InventoryItem> rareRewards = new List<InventoryItem>();
    protected List<InventoryItem> consumableRewards = new List<InventoryItem>();
    protected List<GameObject> monsterPool = new List<GameObject>();

	public override bool ConsumesInteraction()
	{
		return true;
	}

	public override void Interact()
	{
		PopupController.Instance.ShowRequest(Utils.LOCA("Infinity Arena", ELoca.UI),  Utils.LOCA("Start a new Infinity Arena run?", ELoca.UI), StartArena);
	}

	protected override void Start()
	{
        if (GameController.Instance != null )
        {
            // base.Start is not called, so Interactable's AppearBool/DisappearBool visibility
            // check does not run for this NPC.
            CombatController.Instance.InfinityArenaNPC = this;
        }
	}

	protected void StartArena()
	{
		CombatController.Instance.UsedConsumables.Clear();
        consumableRewards.Clear();

        CurrentLevel = GetStartLevel();
        DetermineEnemyPool();
        StartNewRound();
	}

    int GetStartLevel()
    {
        switch (PlayerController.Instance.Rank.GetKeeperRank())
        {
            case EKeeperRank.KeeperRanger: return 20;
            case EKeeperRank.KeeperKnight: return 25;
            case EKeeperRank.KeeperChampion: return 30;
            case EKeeperRank.KeeperDragoon: return 35;
            case EKeeperRank.KeeperMaster: return 40;
            default: return 15;
        }
    }

    public void FinishInfinityArena()
	{
        if (CurrentLevel > GetStartLevel())
        {
            PopupController.Instance.ShowMessage(Utils.LOCA("Infinity Arena", ELoca.UI), string.Format(Utils.LOCA("Congratulations!\nYou reached level {0} in the Infinity Arena!", ELoca.UI), GameDefines.FormatTextAsInfo(CurrentLevel.ToString())), GrantReward);
        }
        else
        {
            FinishArena();
        }
	}

    public void GrantReward()
    {
        // Worked example with start level 30 and CurrentLevel 42: common = (12 + 5) / 5 = 3. Since
        // 42 < 30 + 60, rare = 12 / 6 = 2. At level 100 the gain is 70, so rare = (70 - 20) / 4 =
        // 12.
        int commonRewardAmount = (CurrentLevel - GetStartLevel() + 5) / 5;
        int rareRewardAmount = 0;
        List<GameObject> availableRares = new List<GameObject>();
        if (CurrentLevel < GetStartLevel() + 5 * 12)
        {
            rareRewardAmount = (CurrentLevel - GetStartLevel()) / 6;
        }
        else
        {
            rareRewardAmount = (CurrentLevel - GetStartLevel() - 20) / 4;
        }

        for (int i = 0; i < commonRewardAmount; ++i)
        {
            // Once the list holds four entries, each further pick repeats one of entries 0 to 2,
            // because the int Random.Range upper bound is exclusive.
            if (commonRewards.Count == 4)
            {
                int randomItemIndex = UnityEngine.Random.Range(0, 3);
                CombatController.Instance.AddRewardItem(commonRewards, commonRewards[randomItemIndex].Item);
            }
            else
            {
                List<GameObject> sourceList = LowRewards;
                // At or above AdvancedRewardsRank, each pick has a 50% chance to come from
                // LowRewardsAdvanced instead of LowRewards. The comparison relies on the enum
                // order of EKeeperRank.
                if (PlayerController.Instance.Rank.GetKeeperRank() >= AdvancedRewardsRank && UnityEngine.Random.Range(0f, 1f) < 0.5f) sourceList = LowRewardsAdvanced;
                int randomItemIndex = UnityEngine.Random.Range(0, sourceList.Count);
                CombatController.Instance.AddRewardItem(commonRewards, sourceList[randomItemIndex].GetComponent<BaseItem>());
            }
        }

		// Only rare rewards whose RequiredKeeperRank the player's current rank meets or exceeds
		// can be drawn.
		foreach (RareRewardDefine rr in RareRewards)
		{
			if (PlayerController.Instance.Rank.GetKeeperRank() >= rr.RequiredKeeperRank)
			{
				availableRares.Add(rr.Reward);
			}
		}

        for (int i = 0; i < rareRewardAmount; ++i)
        {
            if (rareRewards.Count == 4)
            {
                int randomItemIndex = UnityEngine.Random.Range(0, 3);
                CombatController.Instance.AddRewardItem(rareRewards, rareRewards[randomItemIndex].Item);
            }
            else
            {
                int randomItemIndex = UnityEngine.Random.Range(0, availableRares.Count);
                CombatController.Instance.AddRewardItem(rareRewards, availableRares[randomItemIndex].GetComponent<BaseItem>());
            }
        }

        PopupController.Instance.ShowRewards(commonRewards, rareRewards, 0, FinishArena, true, false);
        commonRewards.Clear();
        rareRewards.Clear();
    }

    void FinishArena()
    {
        if (CombatController.Instance.UsedConsumables.Count > 0)
        {
            // Passes itself as the callback, so after the give-back it checks again. CleanupCombat
            // runs only once UsedConsumables reports a count of zero.
            CombatController.Instance.GiveBackConsumables(FinishArena);
        }
        else
        {
            CombatController.Instance.CleanupCombat();
        }
    }

    public void StartNewRound()
	{
		int currentDifficulty = 0;

        MonsterEncounter.EncounterConfig config = new MonsterEncounter.EncounterConfig();

        // Slots are filled with 2, 1 and 0 enemies still to come, and the check adds that count as
        // a reserve on top of the running total. Example with range 4..6: a first rating of 2
        // passes (2+0+2 ≤ 6). A second rating of 3 passes (3+2+1 ≤ 6), giving 5. The third then
        // needs 4 ≤ r + 5 ≤ 6.
        config.Monster = new GameObject[3];
        config.Monster[0] = DetermineRandomEnemy(ref currentDifficulty, 2);
        config.Monster[1] = DetermineRandomEnemy(ref currentDifficulty, 1);
        config.Monster[2] = DetermineRandomEnemy(ref currentDifficulty, 0);

        config.level = CurrentLevel;
        Encounter.PredefinedMonsters = config;

		ReviveItemsUsed = 0;

		Encounter.StartCombat();
	}

	private void DetermineEnemyPool()
	{
		monsterPool.Clear();

        foreach (MonsterDefine md in MonsterDefines)
        {
            // A group joins the pool if it has no champion, or if its champion has been killed
            // according to ProgressManager.
            if (md.Champion == null || ProgressManager.Instance.WasChampionKilled(md.Champion.GetComponent<Monster>()))
            {
                monsterPool.AddRange(md.MonsterList);
            }
        }
	}

	private GameObject DetermineRandomEnemy(ref int currentDifficulty, int enemyRemaining)
	{
		var monster = monsterPool[Random.Range(0, monsterPool.Count)].GetComponent<Monster>();

		// Draws are rejected by recursing with unchanged state, which simply redraws until a
		// monster fits under Max.
		if (monster.DifficultyRating + currentDifficulty + enemyRemaining > DifficultyRange.Max)
		{
			return DetermineRandomEnemy(ref currentDifficulty, enemyRemaining);
		}

		// Only the last enemy also has to lift the total up to at least DifficultyRange.Min.
		if (enemyRemaining == 0 && monster.DifficultyRating + currentDifficulty < DifficultyRange.Min)
		{
			return DetermineRandomEnemy(ref currentDifficulty, enemyRemaining);
		}

		// Only an accepted monster adds to the shared running total passed by ref.
		currentDifficulty += monster.DifficultyRating;
        return monster.gameObject;
	}
}
