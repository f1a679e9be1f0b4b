/*
 * Runs a Monster Army screen opened from an NPC. It draws the donated monsters stored in
 * ProgressManager as a paged grid, totals their strength, counts the displayed strength up over
 * time, and grants tiered rewards. A donation passes through a chain of callbacks: list selection,
 * confirmation popup, NPC dialogue, rewards popup, then a refresh that jumps to the last page and
 * restarts the count-up. When the count-up ends, Update calls CheckReward. CheckReward either
 * unlocks the main menu or grants the next reward, and the reward popup calls CheckReward again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonsterArmyMenu : MonoBehaviour
{
	public MenuList MenuList;
	public MenuListItem DonateEggButton;
	public MenuListItem DonateMonsterButton;
	public MenuListItem QuitButton;

	public GameObject MonsterArmyViewPrefab;

	public tk2dTextMesh InfoText;
	public GameObject MonsterRoot;
	public tk2dTiledSprite InfoBackground;
	public UIOpeningAnim OpeningAnim;

	/// <summary>
	/// Spacing in local units between neighbouring grid cells, used by UpdateMonsters.
	/// </summary>
	public Vector2 MonsterDistance = new Vector2(30, 32);
	/// <summary>
	/// One page holds MonstersPerRow * RowCount entries; paging and placement both depend on this
	/// product.
	/// </summary>
	public int MonstersPerRow = 10;
	public int RowCount = 4;

	/// <summary>
	/// Indexed by ProgressManager.Instance.MonsterArmyRewardsClaimed, so the next reward is always
	/// the entry at the claimed count.
	/// </summary>
	public List<RewardData> Rewards;

	public MenuList DonateEggMenu;
	public PagedMenuList PagedDonateEggMenu;
	public tk2dSlicedSprite DonateEggBackground;
	public tk2dTiledSprite DonateEggHeader;

	public MenuList DonateMonsterMenu;
	public PagedMenuList PagedDonateMonsterMenu;
	public tk2dSlicedSprite DonateMonsterBackground;
	public tk2dTiledSprite DonateMonsterHeader;

	/// <summary>
	/// UI
	/// </summary>
	public tk2dTextMesh PageText;

	public AudioClip SFXAddStrength;
	public AudioClip SFXGoalReached;

	/// <summary>
	/// Pool of grid views. UpdateMonsters creates more only when a page needs them and hides the
	/// unused ones instead of destroying them.
	/// </summary>
	protected List<MonsterArmyView> Monsters;
	protected Vector3 InfoOriginPos;
	protected int previousStrength;
	protected int armyStrength;

	protected NPC monsterArmyNPC;
	protected InventoryItem donatedEgg;
	protected Monster donatedMonster;

	/// <summary>
	/// Count-up timer: while it is positive, Update decrements it and UpdateInfo shows a strength
	/// between the displayed value and armyStrength. increasingTotalTime is the full duration it is
	/// measured against.
	/// </summary>
	protected float increasingMonsterStrengthTime;
	protected float increasingTotalTime = 1f;

	protected int currentPage;
	protected int totalPages;
	protected bool isOpen;

	/// <summary>
	/// Shared buffer for the rewards popup, cleared before each fill.
	/// </summary>
	protected List<InventoryItem> donateRewards = new List<InventoryItem> ();


    private void Awake()
    {
		// menu
		MenuList.OnItemSelected = OnMenuItemSelected;

		// Donate egg
		MenuList.OnSelectionCancelled = OnSelectionCancelled;
		DonateEggMenu.OnItemSelected = OnDonateEggSelected;
		DonateEggMenu.OnSelectionCancelled = OnDonateEggCancelled;
		PagedDonateEggMenu.OnShowPage = ShowDonateEggPage;

		// Donate monster
		DonateMonsterMenu.OnItemSelected = OnDonateMonsterSelected;
		DonateMonsterMenu.OnSelectionCancelled = OnDonateMonsterCancelled;
		PagedDonateMonsterMenu.OnShowPage = ShowDonateMonsterPage;
		PagedDonateMonsterMenu.OnShowDisplayable = ShowDonateMonsterMenuItem;

		// misc
		InfoOriginPos = InfoBackground.transform.localPosition;
		Monsters = new List<MonsterArmyView> ();
    }

    private void Start()
    {
		MenuList.AddMenuItem (DonateEggButton);
		MenuList.AddMenuItem (DonateMonsterButton);
		MenuList.AddMenuItem (QuitButton);

		// The menu stays hidden until Open activates it.
		gameObject.SetActive (false);
    }

	public void Open(NPC npc)
	{
		gameObject.SetActive (true);
		monsterArmyNPC = npc;
		MenuList.Open ();
		currentPage = 0;
		// UpdatePages must run first, because UpdateMonsters uses totalPages for the page label.
		UpdatePages ();
		UpdateMonsters ();
		// Slides the info panel in from one panel-width to the right over 0.2 seconds.
		PositionTween.StartTween (InfoBackground.gameObject, InfoOriginPos + Vector3.right * InfoBackground.dimensions.x, InfoOriginPos, 0.2f);
		OpeningAnim.Open ();
		CalculateMonsterStrength ();
		DonateEggMenu.gameObject.SetActive (false);
		DonateMonsterMenu.gameObject.SetActive (false);
		UIController.Instance.Minimap.Hide ();
		isOpen = true;
		GameStateManager.Instance.StartCinematic (this);

		// When the stored displayed strength is below the computed total, a three-second count-up
		// runs with the menu locked, and Update calls CheckReward at its end. Otherwise rewards
		// are checked at once.
		if (armyStrength > ProgressManager.Instance.DisplayedMonsterArmyStrength)
		{
			increasingMonsterStrengthTime = 3f;
			increasingTotalTime = 3f;
			MenuList.SetLocked (true);
		}
		else
		{
			CheckReward ();
		}
	}

	private void CheckReward()
	{
		UpdateInfo ();

		// enable/disable donation buttons
		DonateEggButton.SetDisabled(PlayerController.Instance.Inventory.Eggs.Count == 0);
		DonateMonsterButton.SetDisabled(PlayerController.Instance.Monsters.Inactive.Count == 0);

		// has reached next goal
		if (ProgressManager.Instance.MonsterArmyRewardsClaimed < Rewards.Count && armyStrength >= Rewards [ProgressManager.Instance.MonsterArmyRewardsClaimed].PointsRequired)
		{
			// The value is wrapped in braces before being inserted into the localized message.
			int pointsRequired = Rewards [ProgressManager.Instance.MonsterArmyRewardsClaimed].PointsRequired;
			// lock menu
			MenuList.SetLocked (true);
			SFXController.Instance.PlaySFX (SFXGoalReached);
			DialogueView.Instance.Open (monsterArmyNPC, string.Format (Utils.LOCA ("Thanks to your effort the total Monster Army strength reached the strength goal of {0}! Here are some special rewards:", ELoca.UI), "{" + pointsRequired + "}"), string.Empty, GrandReward);
		}
		else
		{
			MenuList.SetLocked (false);
		}
	}

	private void GrandReward()
	{
		// give rewards
		RewardData reward = Rewards [ProgressManager.Instance.MonsterArmyRewardsClaimed];
		donateRewards.Clear ();
		foreach (GameObject rewardPrefab in reward.Rewards)
		{
			BaseItem rewardItem = rewardPrefab.GetComponent<BaseItem> ();

			InventoryItem donateReward = new InventoryItem ();
			donateReward.Item = rewardItem;
			donateReward.Quantity = reward.Quantity;

			donateRewards.Add (donateReward);
			PlayerController.Instance.Inventory.AddItem (rewardItem, reward.Quantity);
		}

		// pop up
		PopupController.Instance.ShowRewards (donateRewards, null, 0, CheckReward);

		// next reward
		ProgressManager.Instance.MonsterArmyRewardsClaimed++;
		AchievementsManager.Instance.OnMonsterArmyRewardClaimed ();
	}

	private void UpdatePages()
	{
		// Worked values with 40 per page: 41 entries give 40/40+1 = 2 pages, 40 entries give
		// 39/40+1 = 1 page, and 0 entries give -1/40+1 = 1 page because integer division truncates
		// toward zero.
		totalPages = (ProgressManager.Instance.MonsterArmy.Count - 1) / (MonstersPerRow * RowCount) + 1;
		PageText.gameObject.SetActive (totalPages > 1);
	}

	private void UpdateMonsters()
	{
		OpeningAnim.Clear ();
		PageText.text = Utils.LOCA ("Page", ELoca.UI) + GameDefines.GetSpaceChar () + (currentPage + 1) + "/" + totalPages;

		// The number of entries on the current page. For example, 41 entries on page index 1 give
		// min(40, 41-40) = 1.
		int count = Mathf.Min (MonstersPerRow * RowCount, ProgressManager.Instance.MonsterArmy.Count - currentPage * (MonstersPerRow * RowCount));
		for (int i = 0; i < count; i++)
		{
			MonsterArmyEntry monsterEntry = ProgressManager.Instance.MonsterArmy [i + currentPage * (MonstersPerRow * RowCount)];
			// Adds a pooled view the first time a page needs this many entries.
			if (i >= Monsters.Count)
			{
				GameObject armyMonster = (GameObject)Instantiate (MonsterArmyViewPrefab);
				armyMonster.transform.SetParent (MonsterRoot.transform, false);
				Monsters.Add (armyMonster.GetComponent<MonsterArmyView>());
			}
			Monsters [i].ShowMonster (GameController.Instance.WorldData.GetReferenceable<Monster>(monsterEntry.MonsterId), monsterEntry.Level, (EShift)monsterEntry.Shift);

			int row = i / MonstersPerRow;
			int column = i % MonstersPerRow;
			// rowCount is the number of rows used on this page. The last row holds count %
			// MonstersPerRow entries, and a remainder of zero means the last row is full.
			int rowCount = ((count - 1) / MonstersPerRow) +1;
			int columnsInActiveRow = row == rowCount - 1 ? count % MonstersPerRow : MonstersPerRow;
			if (columnsInActiveRow == 0)
			{
				columnsInActiveRow = MonstersPerRow;
			}

			OpeningAnim.Add (Monsters [i].gameObject, column);
			// Centers each row horizontally and the block of rows vertically. For example, with
			// three entries in a row and x spacing 30, column 0 sits at (0-1)*30 = -30. With two
			// rows, row 0 sits at y = 0.5*32 = 16. Each index also gets its own depth.
			Vector3 pos = new Vector3 ((column - (columnsInActiveRow - 1) / 2f) * MonsterDistance.x, ((rowCount - 1) / 2f - row) * MonsterDistance.y, -0.1f - i * 0.001f);
			Monsters [i].transform.localPosition = pos;
		}

		// Pooled views beyond this page's count are hidden through a null monster.
		for (int i = count; i < Monsters.Count; i++)
		{
			Monsters [i].ShowMonster (null, 0, EShift.Normal);
		}
	}

	private void UpdateInfo()
	{
		// Interpolates by elapsed progress. For example, displayed 100, actual 400 and 1 of 3
		// seconds remaining give t = 2/3, which shows 300. A remaining time of zero shows the
		// actual value.
		int currentStrength = Mathf.RoundToInt (Mathf.Lerp (ProgressManager.Instance.DisplayedMonsterArmyStrength, armyStrength, 1 - Mathf.Clamp01 (increasingMonsterStrengthTime / increasingTotalTime)));
		string info = Utils.LOCA ("Army Strength:", ELoca.UI) + "\n  " + GameDefines.FormatTextAsInfo (currentStrength.ToString (), false) + "\n\n" + Utils.LOCA ("Next Reward:", ELoca.UI) + "\n  ";
		if (ProgressManager.Instance.MonsterArmyRewardsClaimed < Rewards.Count)
		{
			RewardData data = Rewards [ProgressManager.Instance.MonsterArmyRewardsClaimed];
			info += GameDefines.FormatTextAsInfo (data.PointsRequired.ToString (), false);
			foreach (GameObject prefab in data.Rewards)
			{
				info += "\n  - " + data.Quantity + "x " + prefab.GetComponent<BaseItem> ().GetName ();
			}
		}
		else
		{
			// A placeholder shown once every reward tier has been claimed.
			info += "----";
		}
		InfoText.text = info;
	}

	private void CalculateMonsterStrength()
	{
		armyStrength = 0;
		for (int i = 0; i < ProgressManager.Instance.MonsterArmy.Count; i++)
		{
			MonsterArmyEntry monster = ProgressManager.Instance.MonsterArmy [i];
			// Level / 10 is integer division. For example, level 15 with ArmyRating 1 gives
			// (5+15)*(2+1) = 60, and any non-zero shift triples that to 180.
			int strength = Mathf.RoundToInt (((5 + monster.Level) * (2 + monster.Level / 10)) * GameController.Instance.WorldData.GetReferenceable<Monster>(monster.MonsterId).ArmyRating);
			if (monster.Shift != 0)
			{
				strength *= 3;
			}
			armyStrength += strength;
		}
	}

	private void Close()
	{
		// Slides the info panel back out to the right in 0.1 seconds, the reverse of the tween in
		// Open.
		PositionTween.StartTween (InfoBackground.gameObject, InfoOriginPos, InfoOriginPos + Vector3.right * InfoBackground.dimensions.x, 0.1f, PositionTween.Type.Linear);
		MenuList.Close (true);
		OpeningAnim.Close ();
		GameStateManager.Instance.EndCinematic (this);
		UIController.Instance.Minimap.Show ();
		isOpen = false;
	}

	private void OnMenuItemSelected(MenuListItem menuItem)
	{
		if (menuItem == DonateEggButton)
		{
			OpenDonateEggMenu ();
		}
		else if (menuItem == DonateMonsterButton)
		{
			OpenDonateMonsterMenu ();
		}
		else
		{
			// Any item other than the two donate buttons closes the screen.
			Close ();
		}
	}

	#region Donate

	private void OpenDonateMonsterMenu()
	{
		// The main menu stays locked while the donate list is open. Only the cancel handler or the
		// end of a donation unlocks it.
		MenuList.SetLocked (true);
		PagedDonateMonsterMenu.Clear ();
		// Eligible monsters are listed from the active team first, then from the inactive
		// monsters.
		foreach (Monster monster in PlayerController.Instance.Monsters.Active)
		{
			if (monster.CanGiveawayMonster ())
			{
				PagedDonateMonsterMenu.AddDisplayable (monster);
			}
		}
		foreach (Monster monster in PlayerController.Instance.Monsters.Inactive)
		{
			if (monster.CanGiveawayMonster ())
			{
				PagedDonateMonsterMenu.AddDisplayable (monster);
			}
		}
		PagedDonateMonsterMenu.Open ();
	}

	private void ShowDonateMonsterPage()
	{
		// update background
		Utils.AdjustSizeToMenu (DonateMonsterMenu, DonateMonsterBackground, DonateMonsterHeader);

		// update position
		PagedDonateMonsterMenu.OriginalRootPos = DonateMonsterMenu.RootElement.transform.localPosition;
	}

	private void ShowDonateMonsterMenuItem(IMenuListDisplayable displayable, MenuListItem menuItem)
	{
		// The cast holds because OpenDonateMonsterMenu adds only Monster instances.
		Monster monster = (Monster)displayable;
		menuItem.IconGO.GetComponent<MonsterPortrait> ().SetMonster (monster);
		menuItem.IconGO.GetComponent<MonsterPortrait> ().SetSelected (true);
		menuItem.Text.text = monster.GetName();
		menuItem.InfoText.text = "Lvl " + monster.Level;
		menuItem.InfoText.gameObject.SetActive (true);
	}

	private void OpenDonateEggMenu()
	{
		MenuList.SetLocked (true);
		PagedDonateEggMenu.Clear ();
		foreach (InventoryItem egg in PlayerController.Instance.Inventory.Eggs)
		{
			// An egg is eligible when the monster it hatches into may be given away.
			if (egg.Egg.Monster.GetComponent<Monster> ().CanGiveawayMonster ())
			{
				PagedDonateEggMenu.AddDisplayable (egg);
			}
		}
		PagedDonateEggMenu.Open ();
	}

	private void ShowDonateEggPage()
	{
		// update background
		Utils.AdjustSizeToMenu (DonateEggMenu, DonateEggBackground, DonateEggHeader);

		// update position
		PagedDonateEggMenu.OriginalRootPos = DonateEggMenu.RootElement.transform.localPosition;
	}

	#region Donate Egg

	/// <summary>
	/// Registered on the main list in Awake, so cancelling the main menu closes the whole screen.
	/// </summary>
	private void OnSelectionCancelled()
	{
		Close ();
	}

	private void OnDonateEggSelected(MenuListItem menuItem)
	{
		// Locking the list while the popup is open keeps the current selection fixed until confirm
		// or decline.
		DonateEggMenu.SetLocked (true);

		InventoryItem egg = (InventoryItem)menuItem.Displayable;
		PopupController.Instance.ShowRequest (Utils.LOCA ("Donate Egg", ELoca.UI), string.Format (Utils.LOCA ("Donate {0}?", ELoca.UI), GameDefines.FormatTextAsInfo (egg.Egg.GetName (), false)), ConfirmDonateEgg, DeclineDonateEgg);
	}

	private void ConfirmDonateEgg()
	{
		// The egg is read again from the current selection, which the lock kept unchanged.
		donatedEgg = (InventoryItem)DonateEggMenu.CurrentSelected.Displayable;
		DonateEggMenu.SetLocked (false);
		DonateEggMenu.Close ();
		DialogueView.Instance.Open (monsterArmyNPC, Utils.LOCA ("Thank you! We will hatch and train the monster.", ELoca.Dialogue), string.Empty, ConfirmDonateEggDialogue);
	}

	private void ConfirmDonateEggDialogue()
	{
		// remove egg
		PlayerController.Instance.Inventory.RemoveItem (donatedEgg.Item, 1, donatedEgg.Variation);
		MonsterArmyEntry monster = new MonsterArmyEntry ();
		monster.MonsterId = donatedEgg.Egg.Monster.GetComponent<Monster> ().ID;
		// The army entry starts at the player's highest hatchable level with zero experience, and
		// takes its shift from the egg's variation.
		monster.Level = PlayerController.Instance.Monsters.GetHighestHatchableLevel ();
		monster.Experience = 0;
		monster.Shift = donatedEgg.Variation;
		ProgressManager.Instance.MonsterArmy.Add (monster);

		// get rewards
		donateRewards.Clear ();
		Monster monsterPrefab = donatedEgg.Egg.Monster.GetComponent<Monster> ();
		foreach (GameObject reward in monsterPrefab.RewardsCommon)
		{
			InventoryItem donateReward = new InventoryItem ();
			donateReward.Item = reward.GetComponent<BaseItem>();
			donateReward.Quantity = 1;
			donateRewards.Add (donateReward);
			PlayerController.Instance.Inventory.AddItem (donateReward.Item, 1);
			// inform monster
			ProgressManager.Instance.ReceiveItemFromMonster (monsterPrefab, donateReward.Item);
		}
		// The gold is half the egg price, rounded, and four times that for a non-zero variation.
		// For example, a price of 150 gives 75, or 300 for a variation.
		int gold = Mathf.RoundToInt (donatedEgg.Egg.Price * 0.5f);
		if (donatedEgg.Variation != 0)
		{
			gold *= 4;
		}
		PlayerController.Instance.Gold += gold;
		PopupController.Instance.ShowRewards (donateRewards, null, gold, ConfirmDonateEggReward);

		donatedEgg = null;
		AchievementsManager.Instance.OnMonsterArmyGrown ();
	}

	private void ConfirmDonateEggReward()
	{
		UpdatePages ();
		// New entries are appended, so the view jumps to the last page to show the donation. The
		// one-second count-up then ends in CheckReward, which unlocks the main menu or grants a
		// reward.
		currentPage = totalPages - 1;
		UpdateMonsters ();
		CalculateMonsterStrength ();
		increasingMonsterStrengthTime = 1;
		increasingTotalTime = 1;
	}

	private void DeclineDonateEgg()
	{
		DonateEggMenu.SetLocked (false);
	}

	private void OnDonateEggCancelled()
	{
		// Cancelling returns to the main menu and releases the lock set when the list opened.
		DonateEggMenu.Close ();
		MenuList.SetLocked (false);
	}

	#endregion

	#region Donate Monster

	private void OnDonateMonsterSelected(MenuListItem menuItem)
	{
		DonateMonsterMenu.SetLocked (true);

		Monster monster = (Monster)menuItem.Displayable;
		PopupController.Instance.ShowRequest (Utils.LOCA ("Donate Monster", ELoca.UI), string.Format (Utils.LOCA ("Donate {0}?", ELoca.UI), GameDefines.FormatTextAsInfo (monster.GetName(), false)), ConfirmDonateMonster, DeclineDonateMonster);
	}

	private void ConfirmDonateMonster()
	{
		donatedMonster = (Monster)DonateMonsterMenu.CurrentSelected.Displayable;
		DonateMonsterMenu.SetLocked (false);
		DonateMonsterMenu.Close ();
		DialogueView.Instance.Open (monsterArmyNPC, Utils.LOCA ("Thank you! This is a great addition to the Monster Army!", ELoca.UI), string.Empty, ConfirmDonateMonsterDialogue);
	}

	private void ConfirmDonateMonsterDialogue()
	{
		// After removal the monster object is still read for its equipment, stats and rewards.
		// Each slot index from 0 to MaxEquipmentCount-1 is cast to a slot, and any equipped item
		// goes back to the inventory.
		PlayerController.Instance.Monsters.Remove (donatedMonster, true);
		for (int i = 0; i < donatedMonster.Equipment.MaxEquipmentCount; i++)
		{
			Equipment equipment = donatedMonster.Equipment.GetEquipment ((EquipmentManager.EquipmentSlot)i);
			if (equipment != null)
			{
				PlayerController.Instance.Inventory.AddItem (equipment, 1);
			}
		}
		MonsterArmyEntry monster = new MonsterArmyEntry ();
		monster.MonsterId = donatedMonster.ID;
		monster.Level = donatedMonster.Level;
		monster.Experience = donatedMonster.CurrentExp;
		monster.Shift = (int)donatedMonster.Shift;
		ProgressManager.Instance.MonsterArmy.Add (monster);

		// get rewards
		donateRewards.Clear ();
		foreach (GameObject reward in donatedMonster.RewardsCommon)
		{
			InventoryItem donateReward = new InventoryItem ();
			donateReward.Item = reward.GetComponent<BaseItem>();
			donateReward.Quantity = 1;
			donateRewards.Add (donateReward);
			PlayerController.Instance.Inventory.AddItem (donateReward.Item, 1);
			// inform monster
			ProgressManager.Instance.ReceiveItemFromMonster (donatedMonster, donateReward.Item);
		}
		// The gold is 100 when the monster has no egg reward and half that egg's price otherwise;
		// a non-normal shift quadruples either amount.
		int gold = 100;
		Egg egg = donatedMonster.GetEggReward ();
		if (egg != null)
		{
			gold = Mathf.RoundToInt (egg.Price * 0.5f);
		}
		if (donatedMonster.Shift != EShift.Normal)
		{
			gold *= 4;
		}
		PlayerController.Instance.Gold += gold;
		PopupController.Instance.ShowRewards (donateRewards, null, gold, ConfirmDonateMonsterReward);

		donatedMonster = null;
		AchievementsManager.Instance.OnMonsterArmyGrown ();
	}

	private void ConfirmDonateMonsterReward()
	{
		UpdatePages ();
		// The same refresh as after an egg donation: last page, recomputed total, and a one-second
		// count-up.
		currentPage = totalPages - 1;
		UpdateMonsters ();
		CalculateMonsterStrength ();
		increasingMonsterStrengthTime = 1;
		increasingTotalTime = 1;
	}

	private void DeclineDonateMonster()
	{
		DonateMonsterMenu.SetLocked (false);
	}

	private void OnDonateMonsterCancelled()
	{
		DonateMonsterMenu.Close ();
		MenuList.SetLocked (false);
	}

	#endregion

	#endregion

	private void Update()
	{
		// The sound is requested on every frame the count-up runs. Continue input jumps straight
		// to the final value.
		if (increasingMonsterStrengthTime > 0)
		{
			increasingMonsterStrengthTime -= Time.deltaTime;

			SFXController.Instance.PlaySFX (SFXAddStrength);

			if (InputController.Instance.GetContinueDown ())
			{
				increasingMonsterStrengthTime = 0;
			}
			UpdateInfo ();
			if (increasingMonsterStrengthTime <= 0)
			{
				// Storing the shown value stops the next Open from repeating this count-up.
				// CheckReward then unlocks the menu or starts a reward.
				ProgressManager.Instance.DisplayedMonsterArmyStrength = armyStrength;
				CheckReward ();
			}
		}
		// The monster-switch keys page through the grid only while the screen is open.
		if (isOpen)
		{
			if (InputController.Instance.GetKeyDown (EInputType.LeftMonster))
			{
				ChangePage (true);
			}
			else if (InputController.Instance.GetKeyDown (EInputType.RightMonster))
			{
				ChangePage (false);
			}
		}
	}

	/// <summary>
	/// Entry point for paging from outside this class; it does nothing when the screen is closed.
	/// </summary>
	public void TryChangePage(bool bSwitchingLeft)
	{
		if (isOpen)
		{
			ChangePage (bSwitchingLeft);
		}
	}

	private void ChangePage(bool bSwitchingLeft)
	{
		// Paging stops at the first and last page without sound or refresh.
		if ( (bSwitchingLeft && currentPage == 0) || (!bSwitchingLeft && currentPage == totalPages - 1))
		{
			return;
		}
		currentPage += bSwitchingLeft ? -1 : 1;
		UpdateMonsters ();
		// Replays the opening animation for the entries UpdateMonsters just registered.
		OpeningAnim.Open ();
		SFXController.Instance.PlaySFX (SFXController.Instance.SFXMenuNavigate);
	}
}
