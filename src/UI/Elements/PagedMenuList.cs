/*
 * Splits a long list of displayables into pages for the MenuList on the same object, and keeps a
 * Pager in step. Each page holds up to MaxColumns columns of MaxItemsPerList items. Callers fill
 * Displayables and call Open, and OpenPage rebuilds the MenuList from that page's slice. Paging
 * comes from the Pager or from the list's horizontal edges. It slides the root out, builds the new
 * page after a short timer and slides it back in, wrapping between the last and first page.
 */
using System.Collections.Generic;
using UnityEngine;

public class PagedMenuList : MonoBehaviour
{
    public Vector3 PagerOffset;

    public Pager Pager { get; protected set; }

    public int MaxColumns = 10;

    public float SelectingDelay;

    public int CurrentPage { get; set; }
    public int Columns
    {
        get
        {
            // Ceiling division: 47 items at 5 per list give 46 / 5 + 1 = 10 columns; an empty list
            // still counts as one column.
            return ((Displayables.Count - 1) / menuList.MaxItemsPerList + 1);
        }
    }
    public int TotalPages
    {
        get
        {
            // Same ceiling step over columns: 12 columns at 10 per page give 11 / 10 + 1 = 2
            // pages.
            return (Columns - 1) / MaxColumns + 1;
        }
    }

    public List<IMenuListDisplayable> Displayables { get; protected set; }
    public Vector3 OriginalRootPos { get; set; }
    protected MenuList menuList;

    public delegate void ShowDisplayableFunction(IMenuListDisplayable displayable, MenuListItem menuitem);
    public ShowDisplayableFunction OnShowDisplayable;

    public MenuList.OnReachedBoundsFunction OnReachedBounds;

    public delegate void ShowPageFunction();
    public ShowPageFunction OnShowPage;

    private void Awake()
    {
        menuList = GetComponent<MenuList>();
        Displayables = new List<IMenuListDisplayable>();
        menuList.OnReachedBounds = OnReachedMenuListBounds;

        GameObject root = menuList.RootElement;
        if (root == null)
        {
            root = menuList.gameObject;
        }
        OriginalRootPos = root.transform.localPosition;

        InitPager();
    }

    private void InitPager()
    {
        // Builds the Pager once, and only while a GameController exists; OpenPage calls this again
        // so a late GameController still gets one.
        if (GameController.Instance != null && Pager == null)
        {
            MenuList list = GetComponent<MenuList>();
            Pager = Instantiate(Prefabs.Instance.Pager).GetComponent<Pager>();
            Pager.transform.SetParent(transform);
            // Drops the Pager half a full column's height plus 16 below the list, with z -0.1.
            Pager.transform.localPosition = PagerOffset + new Vector3(0, -list.MaxItemsPerList * list.MenuItemPrefab.GetComponent<MenuListItem>().ExpandedItemSize.y / 2 - 16, -0.1f); ;
            Pager.OnPageChange = ChangePage;
        }
    }

    public void AddDisplayable(IMenuListDisplayable displayable)
    {
        Displayables.Add(displayable);
    }

    public void Clear()
    {
        Displayables.Clear();
        menuList.Clear();
    }

    public void Open(bool animate = true, bool selectLastColumn = false)
    {
        // Horizontal edge handling is needed only when there is another page or an outside handler
        // to take the edge.
        menuList.SpecialBehaviorOnHorizontalBounds = TotalPages > 1 || OnReachedBounds != null;
        OpenPage(selectLastColumn ? TotalPages - 1 : 0);
        if (animate)
        {
            menuList.Open();
            if (menuList.DisplayableItemCount > 0 & selectLastColumn)
            {
                menuList.SelectList(menuList.ActiveListCount - 1, false, -1);
            }
        }
        else
        {
            menuList.SetSelecting(true, SelectingDelay);
            if (menuList.DisplayableItemCount > 0)
            {
                if (selectLastColumn)
                {
                    menuList.SelectList(menuList.ActiveListCount - 1, false, -1);
                }
                else
                {
                    menuList.SelectList(0, false, -1);
                }
            }
            menuList.UpdateItemPositions(false);
        }

    }

    protected void OpenPage(int page)
    {
        menuList.Clear();
        int currentItemInList = 0;
        int currentList = 0;
        // Items are taken in order from the page's first index: page 1 with 10 columns of 5 starts
        // at 50 and stops at 99 or at the end of Displayables.
        int startingIndex = page * MaxColumns * menuList.MaxItemsPerList;
        CurrentPage = page;
        while (currentList < MaxColumns)
        {
            int index = startingIndex + currentList * menuList.MaxItemsPerList + currentItemInList;
            if (index >= Displayables.Count)
                break;
            MenuListItem item = menuList.AddDisplayable(Displayables[index]);
            if (OnShowDisplayable != null)
                OnShowDisplayable(Displayables[index], item);
            currentItemInList++;
            if (currentItemInList >= menuList.MaxItemsPerList)
            {
                currentItemInList = 0;
                currentList++;
            }
        }

        InitPager();
        Pager.UpdatePager(CurrentPage, TotalPages);
        if (OnShowPage != null)
            OnShowPage();
    }

    private void ChangePage(int direction)
    {
        if (!menuList.IsSelecting || menuList.IsLocked)
        {
            return;
        }

        SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate);

        // Slides the current page 100 units against the paging direction; the timer waits the same
        // 0.05 seconds before building the next page.
        PositionTween.StartTween(menuList.RootElement, OriginalRootPos, OriginalRootPos + new Vector3(-direction * 100, 0, 0), 0.05f, PositionTween.Type.Linear);
        menuList.SetSelecting(false, 0);
        Timer.StartTimer(gameObject, 0.05f, DelayedChangePage, direction);
    }

    private void DelayedChangePage(int direction)
    {
        int targetPage = CurrentPage + direction;
        if (targetPage < 0)
        {
            // Wraps around: with 3 pages, going back from page 0 opens page 2, and going forward
            // from page 2 opens page 0.
            targetPage = TotalPages - 1;
        }
        else if (targetPage >= TotalPages)
        {
            targetPage = 0;
        }
        OpenPage(targetPage);
        menuList.SetSelecting(true, 0);
        // Moving back lands on the last column and moving forward on the first, next to the edge
        // just crossed.
        if (direction < 0)
        {
            menuList.SelectList(menuList.ActiveListCount - 1, false, -1);
        }
        else
        {
            menuList.SelectList(0, false, -1);
        }
        menuList.UpdateItemPositions(false);
        PositionTween.StartTween(menuList.RootElement, OriginalRootPos + new Vector3(direction * 100, 0, 0), OriginalRootPos, 0.05f, PositionTween.Type.Linear);
    }

    private void OnReachedMenuListBounds(int direction)
    {
        int targetPage = CurrentPage + direction;
        // At the first or last page, an outside handler, if set, takes the edge instead of
        // wrapping.
        if ((targetPage < 0 || targetPage >= TotalPages) && OnReachedBounds != null)
        {
            OnReachedBounds(direction);
        }
        else
        {
            ChangePage(direction);
        }
    }

    public void ValidateCurrentSelected()
    {
        // A shrunken list can leave the open page past the end. Stepping back through ChangePage,
        // which wraps, fixes this, but only while the list is selecting and unlocked.
        if (CurrentPage >= TotalPages)
        {
            ChangePage(-1);
        }
        else
        {
            OpenPage(CurrentPage);
            menuList.ValidateCurrentSelected();
            menuList.UpdateItemPositions(false);
        }
    }

    public void SelectDisplayable(IMenuListDisplayable displayable, bool animate = false)
    {
        for (int i = 0; i < Displayables.Count; i++)
        {
            if (displayable == Displayables[i])
            {
                // Page of an item: index 57 with 5 per list and 10 columns gives 57 / 5 / 10 =
                // page 1.
                int page = i / menuList.MaxItemsPerList / MaxColumns;
                OpenPage(page);
                menuList.SelectDisplayable(displayable, false);
                menuList.UpdateItemPositions(false);
                return;
            }
        }

        OpenPage(CurrentPage);
        menuList.ValidateCurrentSelected();
        menuList.UpdateItemPositions(false);
    }

    public int IndexOfMenuItem(MenuListItem menuItem)
    {
        for (int i = 0; i < menuList.Lists.Count; i++)
        {
            for (int j = 0; j < menuList.Lists[i].Count; j++)
            {
                if (menuList.Lists[i][j] == menuItem)
                {
                    // The index is relative to the open page, not to Displayables: list 2, slot 3
                    // at 5 per list gives 13.
                    return i * menuList.MaxItemsPerList + j;
                }
            }
        }
        return -1;
    }
}
