/*
 * Drives the in-game party screen: six active-monster summaries sit above a paged grid of
 * inactive-monster buttons, and a team save/load row sits on top, all on one shared MenuList whose
 * callbacks are wired in Awake. Open sizes the pages and refreshes every view. Picking monsters
 * either records a pending swap in selectedMonster, performs it, or hands the monster to the base
 * or monster menu. Page changes rebuild only the inactive grid, and a hover tooltip follows
 * whichever grid button is current. Moving past the list's side edge or cancelling with nothing
 * pending returns control to the base menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IngameMenuSummary : MonoBehaviour
{
    #region Variables Declaration
    public List<MonsterSummary> Summaries;
    public MenuList MenuList;
    public UIOpeningAnim OpeningAnim;
    public GameObject Root;
    public GameObject MonsterButtonRoot;
    public GameObject MonsterButtonPrefab;
    public tk2dSlicedSprite Background;
    /// <summary>
    /// Rows of inactive buttons per page; the grid is always 9 columns wide, so the default of 6
    /// gives 54 monsters per page.
    /// </summary>
    public int MaxInactiveRows = 6;
    public UIOpeningAnim MonsterTooltipAnim;
    public MonsterSummary MonsterTooltip;
    public PlayerSummary PlayerSummary;
    public tk2dTextMesh PageText;
    public MenuListItem SaveTeamButton;
    public MenuListItem LoadTeamButton;
    public GameObject TeamMenuRoot;

    protected List<MonsterButton> monsterButtons;
    protected Vector2 originBackgroundSize;
    /// <summary>
    /// Monster marked for a pending swap, or null when no swap is in progress; it is shared by the
    /// selection, cancel and refresh paths.
    /// </summary>
    protected Monster selectedMonster;
    #endregion
    #region Properties
    int currentPage;
    int totalPages;
    int maxInactiveCount;
    #endregion
    #region Initialization
    public void Open()
    {
        // This must be set before UpdatePages, which divides by it.
        maxInactiveCount = MaxInactiveRows * 9;
        currentPage = 0;
        UpdatePages();

        gameObject.SetActive(true);
        OpeningAnim.Open(true);
        MenuList.Open(false);
        UpdateSummaries();
        MonsterTooltipAnim.gameObject.SetActive(false);
        Timer.EndTimers(gameObject);
        SetTeamMenuVisible(false);
    }
    #endregion

    public void SetTeamMenuVisible(bool isVisible)
    {
        // Showing the team row is refused when there are no inactive monsters, but hiding it
        // always goes through.
        if (isVisible && PlayerController.Instance.Monsters.Inactive.Count == 0)
        {
            return;
        }

        TeamMenuRoot.SetActive(isVisible);
        // The team row and the player summary take turns occupying the same area.
        PlayerSummary.Root.SetActive(!isVisible);
        // Loading is disabled while no saved teams exist.
        LoadTeamButton.SetDisabled(MonsterTeamManager.Instance.MonsterTeams.Count == 0);

        SaveTeamButton.IsSelectable = isVisible;
        LoadTeamButton.IsSelectable = isVisible;
    }

    public void UpdatePages()
    {
        // Integer page count: with 54 per page, 54 monsters give 53/54+1 = 1 page and 55 give
        // 54/54+1 = 2. Zero monsters give -1/54 = 0 under C# truncation, so still 1 page.
        totalPages = ((PlayerController.Instance.Monsters.Inactive.Count - 1) / maxInactiveCount) + 1;
        PageText.gameObject.SetActive(totalPages > 1);
    }
	
    public void UpdateSummaries()
    {
        //Active Monster/Player Summaries
        PlayerSummary.UpdateData();
        for (int i=0;i<Summaries.Count;i++)
        {
            Monster monster = PlayerController.Instance.Monsters.GetActiveMonster(i);
            Summaries[i].SetMonster(monster);
            // Empty active slots stay visible but cannot be selected.
            Summaries[i].MenuItem.IsSelectable = monster != null;
            Summaries[i].SetPreselected(selectedMonster == monster);
        }
        UpdateInactiveSummaries();
        UpdateMonsterTooltip();
    }

    void UpdateInactiveSummaries()
    {
        //Inactive Monsters
        PageText.text = Utils.LOCA("Page", ELoca.UI) + GameDefines.GetSpaceChar() + (currentPage+1) + "/" + totalPages;

        Vector2 buttonSize = MonsterButtonPrefab.GetComponent<MonsterButton>().Background.dimensions;
        // Number of monsters on the current page: with 60 monsters and 54 per page, page 0 shows
        // min(54, 60) = 54 and page 1 shows min(54, 6) = 6.
        int numMonsters = Mathf.Min(maxInactiveCount, PlayerController.Instance.Monsters.Inactive.Count - (maxInactiveCount * currentPage));
        for (int i=0;i<numMonsters;i++)
        {
            // Buttons are created lazily the first time a page needs that many and are then kept
            // for reuse, so the pool only grows.
            if (i >= monsterButtons.Count)
            {
                GameObject go = (GameObject) GameObject.Instantiate(MonsterButtonPrefab);
                go.transform.SetParent(MonsterButtonRoot.transform,false);
                // Slot i goes to column i%9 and row i/9, with a 2-unit gap between buttons; rows
                // run downward.
                go.transform.localPosition = new Vector3((i%9) * (buttonSize.x+2), (-(i/9)*(buttonSize.y+2))-0,-0.1f);

                // Each column is its own list in MenuList, so the button joins list i%9.
                MenuList.AddMenuItem(go.GetComponent<MenuListItem>(),i%9);
                monsterButtons.Add(go.GetComponent<MonsterButton>());
            }
            Monster monster = PlayerController.Instance.Monsters.Inactive[i+(currentPage*maxInactiveCount)];
            monsterButtons[i].SetMonster(monster);
            monsterButtons[i].SetPreselected(monster == selectedMonster);
        }
        // Height is taken from the pooled button count rather than numMonsters, so the background
        // stays as tall as the largest page shown so far. An extra 12 leaves room for the page
        // text.
        float offsetY = (Mathf.CeilToInt(monsterButtons.Count/9f) * (buttonSize.y+2));
        if (totalPages > 1)
        {
            offsetY += 12;
        }
        Background.dimensions = originBackgroundSize + (Vector2.up * offsetY);
        // The root is shifted up by half the added height to balance the enlarged background.
        Root.transform.localPosition = new Vector3(0,offsetY/2,0);

        // Buttons past the last monster on this page are blanked. On page 1 with 60 monsters this
        // starts at 60-54 = 6 and clears slots 6 onward.
        for (int i=PlayerController.Instance.Monsters.Inactive.Count-(maxInactiveCount*currentPage);i<monsterButtons.Count;i++)
        {
            monsterButtons[i].SetMonster(null);
        }
    }
    public void Close()
    {
        MenuList.Close(true,false);
        // Summaries are closed 0.1 s later, once the list close has had time to play.
        Timer.StartTimer(gameObject,0.1f,CloseFinished);
    }

    protected void CloseFinished()
    {
        foreach (MonsterSummary summary in Summaries)
        {
            summary.Close();	
        }
    }

    public void StartMonsterSelection()
    {
        MenuList.SetSelecting(true,0.1f);
        MenuList.SelectList(0,false,-1);
        // The list starts on list 0 at index 1, which is the top active-summary row under the team
        // buttons.
        MenuList.SelectByIndex(1,false);
        // Side bounds are left to OnPressedToSide through OnReachedBounds.
        MenuList.SpecialBehaviorOnHorizontalBounds = false;
		SetTeamMenuVisible(true);
    }

    public void EndMonsterSelection()
    {
        MenuList.SetSelecting(false);
		SetTeamMenuVisible(false);
    }
	
    #region MonoBehaviours
    void Awake()
    {
        MenuList.OnItemSelected = OnItemSelected;
        MenuList.OnItemHovered = OnItemHovered;
        MenuList.OnSelectionCancelled = OnSelectionCancelled;
        MenuList.OnReachedBounds = OnPressedToSide;
        // This is the base size that UpdateInactiveSummaries grows the background from.
        originBackgroundSize = Background.dimensions;
    }
    void Start()
    {
        // Index 0 of the 9 column lists is the team row: Save fills columns 0 to 4 and Load fills
        // 5 to 8.
        for (int i=0;i<9;i++)
        {
            MenuList.AddMenuItem(i < 5 ? SaveTeamButton : LoadTeamButton, i);
        }

        // Each summary spans three columns. Summaries 0 and 3 take columns 0 to 2, 1 and 4 take 3
        // to 5, and 2 and 5 take 6 to 8, giving two rows of three. Summaries needs at least six
        // entries.
        for (int i=0;i<3;i++)
        {
            MenuList.AddMenuItem(Summaries[0].MenuItem, i);
            MenuList.AddMenuItem(Summaries[1].MenuItem, 3 + i);
            MenuList.AddMenuItem(Summaries[2].MenuItem, 6 + i);
            MenuList.AddMenuItem(Summaries[3].MenuItem, i);
            MenuList.AddMenuItem(Summaries[4].MenuItem, 3 + i);
            MenuList.AddMenuItem(Summaries[5].MenuItem, 6 + i);
        }

        monsterButtons = new List<MonsterButton>();

        // The menu stays hidden until Open is called.
        gameObject.SetActive(false);
    }
    void Update()
    {
        if (CanChangePage())
        {
            // LeftMonster pages backwards and RightMonster pages forwards.
            if (InputController.Instance.GetKeyDown(EInputType.LeftMonster))
            {
                TryChangePage(true);
            }
            else if (InputController.Instance.GetKeyDown(EInputType.RightMonster))
            {
                TryChangePage(false);
            }
        }
    }
    #endregion

    private void OnItemSelected(MenuListItem item)
    {
        // The flag passed to the team menu is true for saving and false for loading. The summary
        // list is locked while it is open.
        if (item == SaveTeamButton)
        {
            MenuList.SetLocked(true);
            IngameMenuController.Instance.TeamMenu.Open(true);
            return;
        }

        if (item == LoadTeamButton)
        {
            MenuList.SetLocked(true);
            IngameMenuController.Instance.TeamMenu.Open(false);
            return;
        }

        MonsterMenuItem selectedItem = item.GetComponent<MonsterMenuItem>();
        // Swap mode applies when the base menu's current item is the party entry or a swap is
        // already pending. The first pick marks a monster, picking the same one again unmarks it,
        // and picking a different one switches the two and refreshes everything.
        if (UIController.Instance.IngameMenu.BaseMenu.MenuList.CurrentSelected == UIController.Instance.IngameMenu.BaseMenu.MenuItemParty || selectedMonster != null)
        {
            if (selectedMonster != null)
            {
                if (selectedMonster == selectedItem.GetMonster())
                {
                    selectedItem.SetPreselected(false);
                    selectedMonster = null;
                    return;
                }

                PlayerController.Instance.Monsters.SwitchMonsters(selectedMonster,selectedItem.GetMonster());
                selectedMonster = null;
                UpdateSummaries();
                return;
            }
            else
            {
                selectedMonster = selectedItem.GetMonster();
                selectedItem.SetPreselected(true);
                return;
            }
        }
        MenuList.SetLocked(true);
        // Outside swap mode, the monster goes to the base menu if it is selecting for something;
        // otherwise the monster menu opens on the current item.
        if (UIController.Instance.IngameMenu.BaseMenu.MenuList.IsSelecting)
        {
            UIController.Instance.IngameMenu.BaseMenu.MonsterSelected(selectedItem.GetMonster());
        }
        else
        {
            UIController.Instance.IngameMenu.MonsterMenu.Open(MenuList.CurrentSelected);
        }
    }

    /// <summary>
    /// The direction argument is unused. Any side exit clears the tooltip and team row, then
    /// reselects the base menu's last entry.
    /// </summary>
    protected void OnPressedToSide(int direction)
    {
        //Reset the item selected/hovered stuff
        HideMonsterTooltip();
        EndMonsterSelection();
        UIController.Instance.IngameMenu.BaseMenu.MenuList.SetLocked(false);
        UIController.Instance.IngameMenu.BaseMenu.MenuList.SetSelecting(true);
        UIController.Instance.IngameMenu.BaseMenu.MenuList.SelectByIndex(UIController.Instance.IngameMenu.BaseMenu.LastSelectedIndex,false);

        SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate,1f,1f);
    }

    /// <summary>
    /// Active summaries are searched first, then the grid buttons on the current page. If the
    /// pending monster is not shown on either, null is returned.
    /// </summary>
    MonsterMenuItem GetSelectedMenuItem()
    {
        foreach (MonsterSummary summary in Summaries)
        {
            if (summary.Monster == selectedMonster)
            {
                return summary.MenuItem.GetComponent<MonsterMenuItem>();
            }
        }
        foreach (MonsterButton button in monsterButtons)
        {
            if (button.Monster == selectedMonster)
            {
                return button.MenuListItem.GetComponent<MonsterMenuItem>();
            }
        }
        return null;
    }
    /// <summary>
    /// This lets other menus set the pending swap monster from outside the selection callbacks.
    /// </summary>
    public void PreselectSwitchMonster(MonsterMenuItem newMonster)
    {
        selectedMonster = newMonster.GetMonster();
        newMonster.SetPreselected(true);
    }

    private void OnItemHovered(MenuListItem item)
    {
        // A summary occupies three column lists, so hovering it from a middle or right column
        // snaps to the first column of its group; for example, list 5 becomes (5/3)*3 = 3, keeping
        // the row index.
        if (item.GetComponent<MonsterSummary>() != null && ((MenuList.CurrentListIndex % 3) != 0))
        {
            MenuList.SelectList((MenuList.CurrentListIndex/3)*3,false,MenuList.CurrentIndex);
        }
        UpdateMonsterTooltip();
    }

    void UpdateMonsterTooltip()
    {
        if (MenuList.CurrentSelected == null )
        {
            return;
        }
        MonsterSummary summary = MenuList.CurrentSelected.GetComponent<MonsterSummary>();
        MonsterButton button = MenuList.CurrentSelected.GetComponent<MonsterButton>();
        if (summary != null)
        {
            HideMonsterTooltip();
            return;
        }
        if (button != null)
        {
            MonsterTooltip.SetMonster(button.Monster);
            // Ending the tooltip's timers cancels a DisableMonsterTooltip still pending from a
            // recent hide, which would otherwise deactivate the tooltip just reopened.
            if (!MonsterTooltipAnim.IsOpen)
            {
                MonsterTooltipAnim.Open(true);
                Timer.EndTimers(MonsterTooltipAnim.gameObject);
            }
        }
    }
    public void HideMonsterTooltip()
    {
        if (MonsterTooltipAnim.IsOpen)
        {                
            MonsterTooltip.MonsterVisuals.Disable();
            MonsterTooltipAnim.Close();
            // The tooltip object is deactivated 0.1 s later, after its close animation.
            Timer.StartTimer(MonsterTooltipAnim.gameObject,0.1f,DisableMonsterTooltip);
        }
    }
    void DisableMonsterTooltip() 
    {
        MonsterTooltipAnim.gameObject.SetActive(false);
    }

    void OnSelectionCancelled()
    {
        // A cancel with a swap pending only clears that swap. A cancel with nothing pending leaves
        // the summary and returns to the base menu.
        if (selectedMonster != null)
        {
            MonsterMenuItem menuItem = GetSelectedMenuItem();
            if (menuItem != null)
            {
                menuItem.SetPreselected(false);
            }
            selectedMonster = null;
        }
        else
        {
            EndMonsterSelection();
            UIController.Instance.IngameMenu.BaseMenu.MonsterSelectionCancelled();
            if (MonsterTooltipAnim.IsOpen)
            {
                MonsterTooltip.MonsterVisuals.Disable();
                MonsterTooltipAnim.Close();
            }
        }
    }

    #region Inactive Monster Page Functions
    bool CanChangePage()
    {
        // Paging is allowed while this list is active and unlocked with more than one page, or
        // while the base menu is active and unlocked. The second case does not check the page
        // count.
        return (totalPages > 1 && MenuList.IsSelecting && !MenuList.IsLocked) || (UIController.Instance.IngameMenu.BaseMenu.MenuList.IsSelecting && !UIController.Instance.IngameMenu.BaseMenu.MenuList.IsLocked);
    }
    void ChangePage(bool bSwitchingLeft)
    {
        // The new page is currentPage minus or plus 1, limited to the range 0 to totalPages-1 by
        // Utils.ClampCyclonic.
        currentPage = Utils.ClampCyclonic(currentPage + (bSwitchingLeft ? -1 : 1),0,totalPages-1); 
        UpdateInactiveSummaries();
        SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate,1f,1f);

        // When the grid has focus, the selection is re-validated against the new page and treated
        // as a fresh hover so the tooltip shows the new page's monster.
        if (MenuList.IsSelecting)
        {
            MenuList.ValidateCurrentSelected();
            OnItemHovered(MenuList.CurrentSelected);
        }
    }
	
    public void TryChangePage(bool bSwitchingLeft)
    {
        if (CanChangePage())
        {
            ChangePage(bSwitchingLeft);
        }
    }
    #endregion
}
