/*
 * Lets the player pick one monster from a paged grid and then carries out one of six purposes: use
 * an item, evolve with a catalyst, set the follower, rename, leave a monster at the farm or pick
 * one up from it. Open records the purpose and an optional caller, computes the page count and
 * fills MenuList through ShowMonsters, where UpdateDisabledStatus marks the slots that cannot be
 * used for that purpose. MenuList reports picks, hovers, cancels and edge hits through the
 * callbacks wired in Awake. Popups lock MenuList and their callbacks unlock it, and paging through
 * CanChangePage is blocked while it is locked. Close undoes what Open started and hides the grid
 * once the background fade ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MonsterSelector : MonoBehaviour
{
    /// <summary>
    /// Purpose of the current selection. It decides the header, which monster list is paged, which
    /// slots are disabled and what a confirmed pick does.
    /// </summary>
    public enum MonsterSelectType
    {
        SelectFollower,
        SelectItemTarget,
        SelectEvolveTarget,
        SelectRenameTarget,
        SelectLeaveAtFarm,
        SelectPickupFromFarm
    }
	public MenuList MenuList;
	public MonsterSelectorInfo SelectorInfo;
    public tk2dTextMesh Header;
    public AudioClip SFXUseItem;
    public tk2dTextMesh PageText;
    public GameObject MonstersRoot;
    public tk2dBaseSprite Background;
    public FollowerTooltip FollowerTooltip;

    /// <summary>
    /// Set only by Open and left unchanged by Close, so Close and OnSelectionCancelled can still
    /// branch on the purpose that was open.
    /// </summary>
    public MonsterSelectType CurrentSelectType
    {
        get;
        protected set;
    }

    /// <summary>
    /// Zero-based page shown. ShowMonsters displays it one-based, so page 0 of 3 reads 1/3.
    /// </summary>
    private int currentPage = 0;
    /// <summary>
    /// Recomputed by UpdatePages and never below 1, even with no monsters.
    /// </summary>
    private int totalPages = 0;
	/// <summary>
	/// Background color captured in Awake before Start makes it transparent. Fades run between this
	/// color at alpha 0 and at its stored alpha.
	/// </summary>
	private Color bgColor;
    /// <summary>
    /// Gates paging from both Update and TrySwitchPage. Open sets it and Close clears it.
    /// </summary>
    private bool isOpen = false;
    /// <summary>
    /// Optional object that opened the selector. The rename and farm purposes read a component from
    /// it, so Open must be given it for those purposes.
    /// </summary>
    private GameObject caller = null;
	/// <summary>
	/// One page holds RowCount * MonstersPerRow slots, which is 24 with these defaults.
	/// </summary>
	public int RowCount = 4;
    public int MonstersPerRow = 6;

    /// <summary>
    /// Order matters here. The page count must exist before ShowMonsters builds the grid, and the
    /// root must be moved before UpdateOriginalRootPos so that MenuList.Open animates from the new
    /// position.
    /// </summary>
    public void Open(MonsterSelectType selectType, GameObject caller = null)
    {
        this.caller = caller;
        CurrentSelectType = selectType;
		currentPage = 0;
		isOpen = true;
		UpdatePages();
        ShowMonsters();
        FollowerTooltip.gameObject.SetActive(false);
        MonstersRoot.SetActive(true);
        gameObject.SetActive(true);
        if (selectType == MonsterSelectType.SelectItemTarget)
        {
            // Item use shifts the grid to x -60 and every other purpose puts it at x 0. The
            // opening animation is told about the new position in both cases.
            MonstersRoot.transform.localPosition = MonstersRoot.transform.localPosition.VectorChangeX(-60.0f);
            MenuList.OpeningAnim.UpdateOriginalRootPos();
        }
        else
        {
            MonstersRoot.transform.localPosition = MonstersRoot.transform.localPosition.VectorChangeX(0.0f);
            MenuList.OpeningAnim.UpdateOriginalRootPos();
        }
        MenuList.Open();
        // These four purposes start a cinematic and hide the minimap. Close checks the same four,
        // so each StartCinematic gets a matching EndCinematic.
        if (selectType == MonsterSelectType.SelectFollower || selectType == MonsterSelectType.SelectRenameTarget || selectType == MonsterSelectType.SelectLeaveAtFarm || selectType == MonsterSelectType.SelectPickupFromFarm)
        {
            GameStateManager.Instance.StartCinematic(this);
            UIController.Instance.Minimap.Hide(true);
        }
        // Fades the background in from transparent over 0.1 seconds.
        ColorTween.StartTween(Background.gameObject, bgColor.ColorChangeAlpha(0.0f), bgColor, 0.1f, ColorTween.Type.Linear);
        UpdateHeader();
    }

    private void UpdateHeader()
    {
        switch (CurrentSelectType)
        {
            case MonsterSelectType.SelectItemTarget:
                // The header shows the item and its remaining quantity, so it is rebuilt after
                // each use to show the lower count.
                Header.text = string.Format(Utils.LOCA("Using {0}", ELoca.UI), (IngameMenuController.Instance.Inventory.CurrentSelectedItem.Item.GetName() + " (x" + IngameMenuController.Instance.Inventory.CurrentSelectedItem.Quantity + ")"));
                break;
            case MonsterSelectType.SelectEvolveTarget:
                Header.text = Utils.LOCA("Choose monster for the catalyst", ELoca.UI);
                break;
            case MonsterSelectType.SelectRenameTarget:
                Header.text = Utils.LOCA("Choose monster to rename", ELoca.UI);
                break;
            case MonsterSelectType.SelectFollower:
                Header.text = Utils.LOCA("Choose following monster", ELoca.UI);
                break;
            case MonsterSelectType.SelectLeaveAtFarm:
                Header.text = Utils.LOCA("Choose monster to leave at farm", ELoca.UI);
                break;
            case MonsterSelectType.SelectPickupFromFarm:
                Header.text = Utils.LOCA("Choose monster to pick up", ELoca.UI);
                break;
        }
    }

    /// <summary>
    /// Rounds the monster count up to whole pages. C# integer division truncates toward zero, so
    /// with 24 slots per page, 0 monsters gives (-1)/24 + 1 = 1 page, 24 gives 1 page and 25 gives
    /// 2.
    /// </summary>
    private void UpdatePages()
    {
        // Farm pickup pages over FarmMonsters. Every other purpose pages over the player's
        // TotalCount.
        if (CurrentSelectType == MonsterSelectType.SelectPickupFromFarm)
        {
            totalPages = (PlayerController.Instance.Monsters.FarmMonsters.Count-1) / (MonstersPerRow * RowCount) + 1;
        }
        else
        {
            totalPages = (PlayerController.Instance.Monsters.TotalCount - 1) / (MonstersPerRow * RowCount) + 1;
        }

        // The page label appears only when there is more than one page.
        PageText.gameObject.SetActive(totalPages > 1);
    }

	/// <summary>
	/// Rebuilds the grid for currentPage from scratch, including each slot's disabled state.
	/// Callers run it again after any change to the monster lists or to the current item.
	/// </summary>
	public void ShowMonsters()
	{
		PageText.text = Utils.LOCA("Page", ELoca.UI) + GameDefines.GetSpaceChar() + (currentPage + 1) + "/" + totalPages;
		MenuList.Clear();
        int count = MonstersPerRow * RowCount;
        if (CurrentSelectType == MonsterSelectType.SelectPickupFromFarm)
        {
            // Farm monsters are placed in reading order starting at index count * currentPage. The
            // loop stops at the end of the list or once a page's worth of slots is filled.
            for (int i = 0; i < PlayerController.Instance.Monsters.FarmMonsters.Count - count * currentPage; i++)
            {
                if (MenuList.DisplayableItemCount >= count) 
                    break;
                // The column is i % MonstersPerRow and the row is i / 6. With 6 per row, i = 13
                // lands in column 1, row 2.
                MenuListItem item = MenuList.AddDisplayable(PlayerController.Instance.Monsters.FarmMonsters[i + count * currentPage], i % MonstersPerRow, i / 6);
                item.GetComponent<MonsterSelectorView>().ShowMonster(PlayerController.Instance.Monsters.FarmMonsters[i + count * currentPage]);
                UpdateDisabledStatus(item.GetComponent<MonsterSelectorView>());
            }
        }
        else
        {
            int index = count * currentPage;
            // Page 0 puts the active monsters in row 0, one per column, and starts the inactive
            // ones in row 1.
            if (currentPage == 0)
            {
                for (int i = 0; i < PlayerController.Instance.Monsters.Active.Count; i++)
                {
                    MenuListItem item = MenuList.AddDisplayable(PlayerController.Instance.Monsters.Active[i], i, 0);
                    item.GetComponent<MonsterSelectorView>().ShowMonster(PlayerController.Instance.Monsters.Active[i]);
                    UpdateDisabledStatus(item.GetComponent<MonsterSelectorView>());
                }
            }
            else
            {
                // Later pages start reading Inactive six entries before count * currentPage. With
                // 24 slots, page 1 starts at Inactive[18] and page 2 at Inactive[42].
                index -= 6;
            }
            // When index is past the end of Inactive, the bound is zero or negative and nothing is
            // added.
            for (int i = 0; i < PlayerController.Instance.Monsters.Inactive.Count - index; i++)
            {
                // On page 0, DisplayableItemCount includes the active monsters, so they use part
                // of the page's slot cap.
                if (MenuList.DisplayableItemCount >= count)
                    break;
                // On page 0 the rows move down by one to leave row 0 for the active monsters.
                MenuListItem item = MenuList.AddDisplayable(PlayerController.Instance.Monsters.Inactive[i + index], i % MonstersPerRow, currentPage == 0 ? i / 6 + 1 : i / 6);
                item.GetComponent<MonsterSelectorView>().ShowMonster(PlayerController.Instance.Monsters.Inactive[i + index]);
                UpdateDisabledStatus(item.GetComponent<MonsterSelectorView>());
            }
        }
	}

    /// <summary>
    /// Marks a slot as unusable for the current purpose. For the farm-leave purpose, OnItemSelected
    /// reads this flag instead of checking again.
    /// </summary>
    private void UpdateDisabledStatus(MonsterSelectorView monsterView)
    {
        if (CurrentSelectType == MonsterSelectType.SelectItemTarget)
        {
            // An item target is disabled when the consumable cannot be used on that monster or
            // when none of the item is left.
            monsterView.SetDisabled(!IngameMenuController.Instance.Inventory.CurrentSelectedItem.Consumable.CanBeUsedOnMonster(monsterView.Monster) || IngameMenuController.Instance.Inventory.CurrentSelectedItem.Quantity == 0);
        }
        else if (CurrentSelectType == MonsterSelectType.SelectLeaveAtFarm)
        {
            // Leaving a monster at the farm is disabled when that monster cannot be given away or
            // the player has no inactive monsters.
            monsterView.SetDisabled(!monsterView.Monster.CanGiveawayMonster() || PlayerController.Instance.Monsters.Inactive.Count == 0);
        }
        else
        {
            // All other purposes accept any monster. The evolve check happens only when a monster
            // is picked.
            monsterView.SetDisabled(false);
        }
    }

	/// <summary>
	/// Pages with the two monster-switch inputs while CanChangePage allows it. If both are pressed
	/// in the same frame, left wins.
	/// </summary>
	void Update ()
    {
        if (CanChangePage())
        {
			if (InputController.Instance.GetKeyDown(EInputType.LeftMonster))
			{
				PageLeft();
			}
			else if (InputController.Instance.GetKeyDown(EInputType.RightMonster))
			{
				PageRight();
			}
        }
	}

    /// <summary>
    /// MenuList calls this when navigation runs past an edge. The direction is ignored and the
    /// current list decides: the first list pages left and the last list pages right. With a single
    /// list, it always tries left.
    /// </summary>
    private void OnReachedBounds(int direction)
    {
        if (MenuList.CurrentListIndex == 0)
        {
            PageLeft();
        }
        else if (MenuList.CurrentListIndex == MenuList.ActiveListCount - 1)
        {
            PageRight();
        }
    }

    /// <summary>
    /// Goes back one page unless already on page 0, and puts the selection on the last list.
    /// </summary>
    private void PageLeft()
    {
        if (currentPage > 0)
        {
            currentPage--;
            ShowMonsters();
            MenuList.SelectList(MenuList.ActiveListCount -1, false);
            MenuList.OpeningAnim.Open(false);
            SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate);
            // Refreshes the info panel or follower tooltip for the newly selected slot.
            OnItemHovered(MenuList.CurrentSelected);
        }
    }
	
    /// <summary>
    /// Goes forward one page if one exists and selects the first list.
    /// MenuList.ValidateCurrentSelected runs before the hover refresh reads CurrentSelected.
    /// </summary>
    private void PageRight()
    {
        if (currentPage < totalPages - 1)
        {
            currentPage++;
            ShowMonsters();
		    MenuList.SelectList(0, false);
		    MenuList.OpeningAnim.Open(false);
            MenuList.ValidateCurrentSelected();
            SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate);
            OnItemHovered(MenuList.CurrentSelected);
        }
    }

    /// <summary>
    /// Closes the list and the info panel at once. The grid root stays visible until CloseFinished
    /// runs after the 0.1-second fade, and the selector's own GameObject stays active.
    /// </summary>
    public void Close()
    {
		MenuList.Close(true, false);
        SelectorInfo.Close();
        isOpen = false;
        if (CurrentSelectType == MonsterSelectType.SelectFollower || CurrentSelectType == MonsterSelectType.SelectRenameTarget || CurrentSelectType == MonsterSelectType.SelectLeaveAtFarm|| CurrentSelectType == MonsterSelectType.SelectPickupFromFarm)
        {
            GameStateManager.Instance.EndCinematic(this);
            UIController.Instance.Minimap.Show();
        }
        // Only the follower purpose opens the follower tooltip on hover, so only it closes the
        // tooltip here.
        if (CurrentSelectType == MonsterSelectType.SelectFollower)
            FollowerTooltip.Close();
        ColorTween.StartTween(Background.gameObject, bgColor, bgColor.ColorChangeAlpha(0.0f), 0.1f, ColorTween.Type.Linear);
        // The timer matches the fade length, so the grid disappears when the background is fully
        // transparent.
        Timer.StartTimer(gameObject, 0.1f, new Timer.TimeoutFunction(CloseFinished));
    }

    protected void CloseFinished()
    {
        MonstersRoot.SetActive(false);
    }

	/// <summary>
	/// Hooks up the MenuList callbacks and caches the background color. This runs before Start sets
	/// the alpha to 0, so the cached color keeps its original alpha for the fades.
	/// </summary>
	void Awake() 
	{
        MenuList.OnItemSelected = new MenuList.ItemSelectedFunction(OnItemSelected);
		MenuList.OnItemHovered = new MenuList.ItemHoveredFunction(OnItemHovered);
		MenuList.OnSelectionCancelled = new MenuList.SelectionCancelledFunction(OnSelectionCancelled);
		MenuList.OnReachedBounds = new MenuList.OnReachedBoundsFunction(OnReachedBounds);
        bgColor = Background.color;
        FollowerTooltip.gameObject.SetActive(false);
	}
	
	// Use this for initialization
	void Start ()
	{
        // Starts hidden: no grid, no info panel and a transparent background until Open fades it
        // in.
        MonstersRoot.SetActive(false);
        SelectorInfo.gameObject.SetActive(false);
        Background.color = bgColor.ColorChangeAlpha(0.0f);
    }

    /// <summary>
    /// Applies the open purpose to the picked monster. Paths that open a popup or another selector
    /// lock MenuList first, and the matching callback either unlocks it or closes the selector.
    /// </summary>
    private void OnItemSelected(MenuListItem item)
    {
        Monster monster = item.GetComponent<MonsterSelectorView>().Monster;
		if (CurrentSelectType == MonsterSelectType.SelectItemTarget)
		{
			// Checks quantity and usability again here, and plays the cancel sound when either
			// check fails.
			if (IngameMenuController.Instance.Inventory.CurrentSelectedItem.Quantity > 0 && IngameMenuController.Instance.Inventory.CurrentSelectedItem.Consumable.CanBeUsedOnMonster(monster))
			{
                ShiftStone shiftStone = IngameMenuController.Instance.Inventory.CurrentSelectedItem.Item as ShiftStone;
                // Food is used at once without confirmation and one unit is removed. The info
                // panel then shows recent meals, and the grid and header are refreshed to match
                // the new quantity.
                if (IngameMenuController.Instance.Inventory.CurrentSelectedItem.Item is Food)
                {
                    IngameMenuController.Instance.Inventory.CurrentSelectedItem.Consumable.Use(monster);
                    PlayerController.Instance.Inventory.RemoveItem(IngameMenuController.Instance.Inventory.CurrentSelectedItem.Item, 1);
                    SelectorInfo.Open(monster, true);
                    SFXController.Instance.PlaySFX(SFXUseItem);
                    ShowMonsters();
                    UpdateHeader();
                }
                else if (shiftStone != null && shiftStone.StoneType != ShiftStone.EStoneType.ClearStone)
                {
                    MenuList.SetLocked(true);
                    IngameMenuController.Instance.ShiftSelector.Open(monster, IngameMenuController.Instance.Inventory.CurrentSelectedItem.Item as ShiftStone);
                    SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
                }
                else
                {
                    // Any other consumable asks for confirmation. Both ConfirmUseConsumable and
                    // CancelUseConsumable unlock the list.
                    MenuList.SetLocked(true);
                    PopupController.Instance.ShowRequest(Utils.LOCA("Confirmation", ELoca.UI), string.Format(Utils.LOCA("Use {0}?", ELoca.UI), GameDefines.FormatTextAsInfo(IngameMenuController.Instance.Inventory.CurrentSelectedItem.Item.GetName())), new PopupController.PopupDelegate(ConfirmUseConsumable), new PopupController.PopupDelegate(CancelUseConsumable));
                    SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
                }
			}
			else
			{
				SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuCancel);
			}
		}
        else if (CurrentSelectType == MonsterSelectType.SelectEvolveTarget)
        {
            string sPopupText;
            // The catalyst works only on a monster whose ID matches the ID of the catalyst's base
            // monster. The popup then offers the catalyst's evolve prefab and keeps the picked
            // monster's Shift.
            if (UIController.Instance.EvolveMenu.CurrentCatalyst.BaseMonster.GetComponent<Monster>().ID == monster.ID)
            {
                MenuList.SetLocked(true);
                Monster evolutionTargetMonster = UIController.Instance.EvolveMenu.CurrentCatalyst.EvolveMonster.GetComponent<Monster>();
                PopupController.Instance.ShowHatchRequest(Utils.LOCA("Tree of Evolution", ELoca.UI), Utils.Format(Utils.LOCA("Evolve the monster into {0}?", ELoca.UI), new string[] { evolutionTargetMonster.GetName() }), new PopupController.PopupDelegate(ConfirmEvolution), new PopupController.PopupDelegate(ConfirmNoEvolution), evolutionTargetMonster, monster.Shift, monster);
            }
            else
            {
                // On a mismatch, a message appears whose confirm only unlocks the list, so the
                // selector stays open.
                MenuList.SetLocked(true);
                sPopupText = Utils.LOCA("No effect on that monster!", ELoca.UI);
                PopupController.Instance.ShowMessage(Utils.LOCA("Tree of Evolution", ELoca.UI), sPopupText, new PopupController.PopupDelegate(ConfirmNoEvolution));
            }
        }
        else if (CurrentSelectType == MonsterSelectType.SelectFollower)
        {
            // Follower and rename picks end the selection right away.
            PlayerController.Instance.Follower.SwitchMonster(monster);
            Close();
        }
        else if (CurrentSelectType == MonsterSelectType.SelectRenameTarget)
        {
            // Requires a caller that carries MonsterRenamerNPC.
            caller.GetComponent<MonsterRenamerNPC>().SelectMonster(monster);
            Close();
        }
        else if (CurrentSelectType == MonsterSelectType.SelectLeaveAtFarm)
        {
            // Uses the flag set by UpdateDisabledStatus, so picking a disabled slot only plays the
            // cancel sound.
            if (!item.GetComponent<MonsterSelectorView>().IsDisabled)
            {
                // The monster joins FarmMonsters and is shown at the farm before it leaves the
                // player's monsters. AfterMonsterRemoved then repages because the player's count
                // has dropped.
                PlayerController.Instance.Monsters.FarmMonsters.Add(monster);
                caller.GetComponent<FarmNPC>().SetMonsterVisibleAtFarm(monster);
                PlayerController.Instance.Monsters.Remove(monster);
                SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
                AfterMonsterRemoved();
            }
            else
            {
                SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuCancel);
            }
        }
        else if (CurrentSelectType == MonsterSelectType.SelectPickupFromFarm)
        {
            // Moves the monster from the farm to the player's inactive monsters. The FarmNPC
            // updates are skipped when the caller has no FarmNPC.
            PlayerController.Instance.Monsters.FarmMonsters.Remove(monster);
            FarmNPC farmNPC = caller.GetComponent<FarmNPC>();
            if (farmNPC != null)
            {
                farmNPC.SetMonsterInvisibleAtFarm(monster);
                farmNPC.TryMakeAnyQueuedMonstersVisible();
            }
            PlayerController.Instance.Monsters.Inactive.Add(monster);
            SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
            AfterMonsterRemoved();
        }
    }

    /// <summary>
    /// Fixes paging and selection after a pick removes a slot. With 24 per page: at 25 farm
    /// monsters on page 1, picking up the only one there leaves 24, totalPages becomes 1, and
    /// currentPage drops to 0.
    /// </summary>
    private void AfterMonsterRemoved()
    {
        UpdatePages();
        if (currentPage > 0 && currentPage >= totalPages)
            currentPage--;
        ShowMonsters();
        // An empty grid selects nothing. A selection past the last list moves to the last list,
        // and a current slot that cannot be selected moves to the next viable index.
        if (MenuList.DisplayableItemCount == 0)
        {
            MenuList.SelectNothing();
        }
        else if (MenuList.CurrentListIndex >= MenuList.ActiveListCount)
        {
            MenuList.SelectList(MenuList.ActiveListCount - 1, false, 0);
        }
        else if (!MenuList.CurrentSelected.IsSelectable)
        {
            MenuList.SelectByIndex(MenuList.GetNextViableIndex(MenuList.CurrentIndex), false);
        }
    }

    /// <summary>
    /// Runs from the evolve popup and reads the monster from CurrentSelected, which the locked list
    /// kept on the picked slot. It adds the evolved monster from the catalyst's prefab with the old
    /// monster's Shift, uses up the catalyst, then closes both this selector and the evolve menu.
    /// </summary>
    private void ConfirmEvolution()
    {
        Monster monster = MenuList.CurrentSelected.GetComponent<MonsterSelectorView>().Monster;
        PlayerController.Instance.Monsters.AddMonsterByPrefab(UIController.Instance.EvolveMenu.CurrentCatalyst.EvolveMonster, monster.Shift, false, monster);
        PlayerController.Instance.Inventory.RemoveItem(UIController.Instance.EvolveMenu.CurrentCatalyst);
        Close();
        UIController.Instance.EvolveMenu.Close();
    }

    /// <summary>
    /// Both a declined hatch request and the no-effect message end here, which hands control back
    /// to the list.
    /// </summary>
    private void ConfirmNoEvolution()
    {
        MenuList.SetLocked(false);
    }

	/// <summary>
	/// This parameterless form matches PopupDelegate for the confirmation popup and always plays
	/// the sound.
	/// </summary>
	public void ConfirmUseConsumable()
	{
		ConfirmUseConsumable(true);
	}

	/// <summary>
	/// Same use as the food path, but it shows stats instead of meals afterwards and unlocks the
	/// list that the popup locked.
	/// </summary>
	public void ConfirmUseConsumable(bool playSfx)
	{
        Monster monster = MenuList.CurrentSelected.GetComponent<MonsterSelectorView>().Monster;
		IngameMenuController.Instance.Inventory.CurrentSelectedItem.Consumable.Use(monster);
        PlayerController.Instance.Inventory.RemoveItem(IngameMenuController.Instance.Inventory.CurrentSelectedItem.Item, 1);
		SelectorInfo.Open(monster, false);
        ShowMonsters();
        UpdateHeader();
		MenuList.SetLocked(false);
		if (playSfx)
        	SFXController.Instance.PlaySFX(SFXUseItem);
	}

	public void CancelUseConsumable()
	{
		MenuList.SetLocked(false);
	}

	/// <summary>
	/// Item targets show the info panel, with meals for food and stats for anything else. Followers
	/// show the follower tooltip, and other purposes show nothing on hover.
	/// </summary>
	private void OnItemHovered(MenuListItem item)
	{
		if (CurrentSelectType == MonsterSelectType.SelectItemTarget)
		{
			SelectorInfo.Open(item.GetComponent<MonsterSelectorView>().Monster, IngameMenuController.Instance.Inventory.CurrentSelectedItem.Item is Food);
        }
        else if (CurrentSelectType == MonsterSelectType.SelectFollower)
        {
            FollowerTooltip.Open(item.GetComponent<MonsterSelectorView>().Monster);
        }
    }

    /// <summary>
    /// Close runs first and leaves CurrentSelectType unchanged, so the branches below still return
    /// control to whatever opened this purpose.
    /// </summary>
    private void OnSelectionCancelled()
    {
        Close();
        SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuCancel);
        if (CurrentSelectType == MonsterSelectType.SelectItemTarget)
        {
            IngameMenuController.Instance.Inventory.QuitConsumableAction();
        }
        else if (CurrentSelectType == MonsterSelectType.SelectEvolveTarget)
        {
            UIController.Instance.EvolveMenu.ReturnFromMonsterSelection();
        } 
        else if (CurrentSelectType == MonsterSelectType.SelectPickupFromFarm || CurrentSelectType == MonsterSelectType.SelectLeaveAtFarm)
        {
            // Both farm purposes require a caller that carries FarmNPC.
            caller.GetComponent<FarmNPC>().ReturnFromMonsterSelector();
        }
    }

    /// <summary>
    /// Paging is allowed only while the selector is open, MenuList is selecting, and no popup or
    /// sub-selector holds the lock.
    /// </summary>
    private bool CanChangePage()
    {
        return isOpen && MenuList.IsSelecting && !MenuList.IsLocked;
    }

    /// <summary>
    /// Entry point for paging from outside this class, under the same guard as the inputs in
    /// Update.
    /// </summary>
    public void TrySwitchPage(bool bSwitchLeft)
    {
        if (CanChangePage())
        {
            if (bSwitchLeft == true)
            {
                PageLeft();
            }
            else
            {
                PageRight();
            }
        }
    }
}
