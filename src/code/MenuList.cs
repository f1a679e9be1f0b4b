/*
 * Shows menu items as a grid of columns, each holding up to MaxItemsPerList rows, and moves a
 * highlight across them from input read every frame. Items are added through AddMenuItem,
 * AddDisplayable or AddTextItem. The last two reuse item objects that FillList creates ahead of
 * time, and Clear empties those objects without removing them. Open picks a starting column and
 * row and starts selecting after a short delay; Update counts that delay down and then handles
 * confirm, cancel and arrow input. At an edge, selection can pass to a connected menu: that menu
 * is switched on before this one is switched off. The static MenuStack is shared by every instance
 * and lists the menus that are selecting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuList : MonoBehaviour 
{
	public delegate void ItemSelectedFunction(MenuListItem item);
	public delegate void ItemHoveredFunction(MenuListItem item);
	public delegate void SelectionCancelledFunction();
	public delegate void OnReachedBoundsFunction(int direction);

	/// <summary>
	/// Row capacity of a column. It is also the divisor that turns a running item count into a
	/// column index: 7 items with 5 per column puts the next item in column 1.
	/// </summary>
	public int MaxItemsPerList = 5;
	public bool UseOpeningAnim = true;
	public bool ExpandableItems = false;
	public bool DisableAtStart = false;
	public bool DisableSFX = false;
	public GameObject MenuItemPrefab;
	public GameObject RootElement;
	public bool FixedItemPositions = false;
	public Color GlowingColor = new Color(0.75f, 0.75f, 0.75f);
	/// <summary>
	/// A value of 0 or below means no width cap; any positive value limits the size properties and
	/// squeezes the collapsed columns in UpdateItemPositions.
	/// </summary>
	public float MaxWidth = -1;
	public bool SpecialBehaviorOnHorizontalBounds = false;
	public bool SpecialBehaviorOnVerticalBounds = false;

	public ItemSelectedFunction OnItemSelected;
	public SelectionCancelledFunction OnSelectionCancelled;
	public ItemHoveredFunction OnItemHovered;
	public OnReachedBoundsFunction OnReachedBounds;

	/// <summary>
	/// Set by SelectList to the item that was highlighted before the column changed.
	/// </summary>
	protected MenuListItem lastSelectedItem;

	public List<List<MenuListItem>> Lists { get; private set; }
	/// <summary>
	/// Set to null whenever selecting is switched off, so CurrentSelected is null until SelectList
	/// or SelectByIndex runs again.
	/// </summary>
	public List<MenuListItem> CurrentList { get; protected set; }
	public bool InputEnabled { get; set; }
	public bool IsSelecting { get; protected set; }
	public bool IsLocked { get; protected set; }
	/// <summary>
	/// -1 means nothing is highlighted; Update then skips arrow navigation.
	/// </summary>
	public int CurrentIndex { get; protected set; }
	public int CurrentListIndex { get; protected set; }
	public SelectionView SelectionView { get; protected set; }
	public int DisplayableItemCount { get; protected set; }
	public int ActiveListCount { get; protected set; }
	public MenuListItem MenuListItemPrefab { get; protected set; }
	/* The list that will be selected when opening the menu. */
	public int DefaultListIndex { get; set; }
	/* The item that will be selected when opening the menu. */
	public int DefaultItemIndex { get; set; }
	public UIOpeningAnim OpeningAnim { get; protected set; }

	/// <summary>
	/// Also true while a delayed SetSelecting is still counting down, so a menu opened with a delay
	/// counts as open before it takes input.
	/// </summary>
	public bool IsOpen { get { return IsSelecting || selectingDelay > 0; } }

	public MenuList ConnectedMenuTop { get; set; }
	public MenuList ConnectedMenuBottom { get; set; }
	public MenuList ConnectedMenuLeft { get; set; }
	public MenuList ConnectedMenuRight { get; set; }
	public List<MenuList> ConnectedHoverLists { get; protected set; }

	public MenuListItem CurrentSelected
	{
		get
		{
			// A CurrentIndex past the end of the list is not guarded here; callers such as
			// SelectList check it first.
			return CurrentList != null && CurrentIndex >= 0 ? CurrentList[CurrentIndex] : null;
		}
	}

	public Vector2 CurrentSize
	{
		get
		{
			Vector2 dims = new Vector2();

			// One expanded column plus collapsed ones for the rest: 3 columns with collapsed width
			// 40 and expanded width 100 gives 2*40+100 = 180. This reads MenuListItemPrefab, which
			// Awake sets only when MenuItemPrefab is assigned.
			dims.x = (ActiveListCount - 1) * MenuListItemPrefab.ShrinkedItemSize.x + MenuListItemPrefab.ExpandedItemSize.x;
			if (MaxWidth > 0) {
				dims.x = Mathf.Min(dims.x, MaxWidth);
			}
			// Height follows the items actually added, capped at a full column: 3 items with 5 per
			// column gives 3 rows.
			dims.y = Mathf.Min(MaxItemsPerList, DisplayableItemCount) * MenuListItemPrefab.ShrinkedItemSize.y;

			return dims;
		}
	}

	public Vector2 TotalSize
	{
		get
		{
			Vector2 dims = new Vector2();

			dims.x = (ActiveListCount - 1) * MenuListItemPrefab.ShrinkedItemSize.x + MenuListItemPrefab.ExpandedItemSize.x;
			if (MaxWidth > 0) {
				dims.x = Mathf.Min(dims.x, MaxWidth);
			}
			// Unlike CurrentSize, the height always allows for a full column, however many items
			// are present.
			dims.y = MaxItemsPerList * MenuListItemPrefab.ShrinkedItemSize.y;

			return dims;
		}
	}

	/// <summary>
	/// Static, so every MenuList in the scene shares it. SetSelecting(true) adds to it and
	/// SetSelecting(false) removes from it.
	/// </summary>
	public static List<MenuList> MenuStack = new List<MenuList>();

	public void Open(bool setSelecting = true, float animDelay = 0f)
	{
		SelectionView.Init();

		gameObject.SetActive(true);

		if (setSelecting)
		{
			// An empty menu still goes through SelectNothing, so it is marked selecting and can
			// receive Cancel.
			if (DisplayableItemCount > 0)
			{
				if (HasListSelectableItems(DefaultListIndex)) {
					SelectList(DefaultListIndex, false, DefaultItemIndex);
				} else {
					// The default column has nothing selectable, so the search steps rightward and
					// wraps to find one that has.
					SelectList(GetNextViableList(DefaultListIndex, 1), false, DefaultItemIndex);
				}
				// Input is switched on 0.1s after the opening animation's start delay; Update
				// finishes the switch once the countdown runs out.
				SetSelecting(true, animDelay + 0.1f);
			}
			else
			{
				SelectNothing();
			}
		}

		// Runs after the column is chosen, because the layout depends on CurrentListIndex.
		UpdateItemPositions(false);

		if (UseOpeningAnim)
		{
			OpeningAnim.StartDelay = animDelay;
			OpeningAnim.Open();
		}
	}

	public void Close(bool animate = true, bool disableGameObject = false)
	{
		// Cleared first so that a pending delayed start cannot turn selecting back on in Update
		// after the menu closes.
		selectingDelay = 0f;

		if (IsLocked)
		{
			SetLocked(false);
		}

		if (IsSelecting)
		{
			SetSelecting(false);
		}

		if (animate && UseOpeningAnim)
		{
			OpeningAnim.Close(disableGameObject);
		}
	}

	public static void CloseAll()
	{
		// Goes backwards because Close removes selecting menus from MenuStack, which would shift
		// the entries still ahead in a forward loop.
		for (int i = MenuStack.Count - 1; i >= 0; i--)
		{
			MenuStack[i].Close();
		}
	}

	public virtual void SetSelecting(bool selectingEnabled, float delay = 0f)
	{
		if (selectingEnabled)
		{
			// Only a delay of exactly zero switches input on now. Any other value is stored, and
			// Update calls back here with zero when it runs out.
			if (delay == 0f)
			{
				InputEnabled = true;
				IsSelecting = true;

				if (CurrentSelected)
				{
					SelectComplete(false);
				}
			}
			else
			{
				selectingDelay = delay;
			}

			// The menu is listed in MenuStack as soon as selecting is requested, even when the
			// start is delayed.
			if (!MenuStack.Contains(this))
			{
				MenuStack.Add(this);
			}
		}
		else
		{
			selectingDelay = 0f;

			if (CurrentSelected)
			{
				CurrentSelected.IsSelected = false;
			}

			SelectionView.SetEnabled(false);
			CurrentList = null;
			IsSelecting = false;
			MenuStack.Remove(this);
		}
	}

	public virtual void SetLocked(bool locked)
	{
		// Does nothing before Awake has created the SelectionView.
		if (SelectionView == null) return;

		// Locking a menu whose start is still delayed completes the start at once, so the lock
		// applies to a menu that is selecting.
		if (locked && selectingDelay > 0f)
		{
			selectingDelay = 0f;
			SetSelecting(true);
		}

		SelectionView.SetLocked(locked);
		InputEnabled = !locked;
		IsLocked = locked;

		foreach (List<MenuListItem> l in Lists)
		{
			foreach(MenuListItem i in l)
			{
				// The highlighted item is left out so that it keeps its unlocked look while
				// everything else is locked.
				if (i != CurrentSelected) i.SetLocked(locked);
			}
		}
	}

	public void Clear()
	{
		if (OpeningAnim != null)
		{
			OpeningAnim.Clear();
		}

		for (int i = 0; i < Lists.Count; i++)
		{
			foreach (var item in Lists[i])
			{
				// Item objects stay in Lists and are only emptied, so later AddDisplayable and
				// AddTextItem calls refill the same slots from column 0.
				item.SetDisplayable(null);
			}
		}

		DisplayableItemCount = 0;
		ActiveListCount = 0;
	}

	public void AddMenuItem(MenuListItem item, int listIndex = -1)
	{
		if (listIndex == -1)
		{
			// With no column given, items fill columns in order: with 5 per column, items 0 to 4
			// go to column 0 and item 5 starts column 1.
			listIndex = DisplayableItemCount / MaxItemsPerList;
		}

		while (listIndex >= Lists.Count)
		{
			// The columns created here are not filled, because the item passed in is appended
			// directly.
			CreateList();
		}

		Lists[listIndex].Add(item);

		DisplayableItemCount++;
		ActiveListCount = Mathf.Max(ActiveListCount, listIndex + 1);

		if (UseOpeningAnim)
		{
			OpeningAnim.Add(item.gameObject, listIndex);
		}
	}

	public MenuListItem AddDisplayable(IMenuListDisplayable displayable, int listIndex = -1, int indexInList = -1)
	{
		if (listIndex == -1)
		{
			// GetCurrentListIndex also creates and fills one column when the count has just
			// reached a new column.
			listIndex = GetCurrentListIndex();
		}

		while (listIndex >= Lists.Count)
		{
			var list = CreateList();
			FillList(list);
		}

		if (indexInList == -1)
		{
			// Slot position follows the running count: 7 items already added with 5 per column
			// gives column 1, slot 7 - 5 = 2. This requires the column to have been filled by
			// FillList.
			indexInList = DisplayableItemCount - listIndex * MaxItemsPerList;
		}
		var item = Lists[listIndex][indexInList];
		item.SetDisplayable(displayable);

		DisplayableItemCount++;
		ActiveListCount = Mathf.Max(ActiveListCount, listIndex + 1);

		if (UseOpeningAnim)
		{
			OpeningAnim.Add(item.gameObject, listIndex);
		}

		return item;
	}

	public MenuListItem AddTextItem(string text, int listIndex = -1)
	{
		if (listIndex == -1)
		{
			listIndex = GetCurrentListIndex();
		}

		while (listIndex >= Lists.Count)
		{
			var list = CreateList();
			FillList(list);
		}

		// The slot used is the number of items in the column that are already selectable, so the
		// text goes into the first slot after those.
		int indexInList = GetItemCountInList(listIndex);
		var item = Lists[listIndex][indexInList];
		item.SetText(text);

		DisplayableItemCount++;
		ActiveListCount = Mathf.Max(ActiveListCount, listIndex + 1);

		if (UseOpeningAnim)
		{
			OpeningAnim.Add(item.gameObject, listIndex);
		}

		return item;
	}

	public int GetItemCountInList(int listIndex)
	{
		int count = 0;
		foreach (var item in Lists[listIndex])
			if (item.IsSelectable)
				count++;
		return count;
	}

	protected int GetCurrentListIndex()
	{
		// The column is derived from the running count, not from how many columns exist. At most
		// one column is created here, so the count must not run more than one column ahead.
		int listIndex = DisplayableItemCount / MaxItemsPerList;
		if (listIndex >= Lists.Count)
		{
			var list = CreateList();
			FillList(list);
		}
		return listIndex;
	}

	protected virtual void Awake()
	{
		if (RootElement == null)
		{
			RootElement = gameObject;
		}

		// Lists must exist before Start or any Add call, so it is created here and not on first
		// use.
		Lists = new List<List<MenuListItem>>();

		if (UseOpeningAnim)
		{
			OpeningAnim = gameObject.GetComponent<UIOpeningAnim>();
			if (OpeningAnim == null)
			{
				OpeningAnim = gameObject.AddComponent<UIOpeningAnim>();
			}
			if (OpeningAnim.RootElement == null)
			{
				OpeningAnim.RootElement = gameObject;
			}
		}

		// The selection highlight is added to RootElement, which is this GameObject when none is
		// assigned.
		SelectionView = RootElement.AddComponent<SelectionView>();
		SelectionView.GlowingColor = GlowingColor;

		if (MenuItemPrefab != null)
		{
			MenuListItemPrefab = MenuItemPrefab.GetComponent<MenuListItem>();
		}
	}

	protected virtual void Start()
	{
		if (GameController.Instance != null)
		{
			// Open also calls Init, so a menu started before GameController exists is set up when
			// it opens.
			SelectionView.Init();
		}

		if (DisableAtStart)
		{
			gameObject.SetActive(false);
		}
	}

	protected float selectingDelay = 0f;

	protected virtual void Update()
	{
		if (selectingDelay > 0)
		{
			selectingDelay -= Time.deltaTime;
			// Runs only once, when the countdown crosses zero. SetSelecting is called with no
			// delay so it switches input on instead of storing a new delay.
			if (selectingDelay <= 0)
			{
				SetSelecting(true);
			}
		}

		if (!IsInteractive())
		{
			return;
		}

		// Confirm with nothing highlighted falls through to the arrow handling below instead of
		// returning.
		if (InputController.Instance.GetKeyDown(EInputType.Confirm))
		{
			if (CurrentSelected)
			{
				SelectCurrent();
				return;
			}
		}
		else if (InputController.Instance.GetKeyDown(EInputType.Cancel))
		{
			SelectionCancelled();
			return;
		}

		if (CurrentIndex == -1)
		{
			return;
		}

		// The vertical axis is negated so that a value of -1 moves toward row 0, the top row in
		// UpdateItemPositions' layout, which is the edge ConnectedMenuTop is tied to.
		int vdir = -InputController.Instance.GetVerticalAxisContinuous();
		if (vdir != 0)
		{
			ChangeSelectionVertically(vdir);
		}

		// Both axes are read in the same frame, so a diagonal press can move the row and the
		// column at once.
		int hdir = InputController.Instance.GetHorizontalAxisContinuous();
		if (hdir != 0)
		{
			ChangeSelectionHorizontaly(hdir);
		}
	}

	public virtual void ItemSelected(MenuListItem item)
	{
		// The disabled state is read from CurrentSelected. A disabled item gets the cancel sound
		// and OnItemSelected is not called.
		if (CurrentSelected.IsDisabled)
		{
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuCancel);
			return;
		}

		if (OnItemSelected != null)
		{
			OnItemSelected(item);
		}

		if (!DisableSFX)
		{
			// A slot shown while empty, with no displayable and empty text, still runs the
			// callback above but plays the cancel sound.
			if (item.DisplayWhenEmpty && item.Displayable == null && item.Text != null && item.Text.text == string.Empty)
			{
				SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuCancel);
			}
			else
			{
				SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
			}
		}
	}

	protected virtual void SelectionCancelled()
	{
		if (OnSelectionCancelled != null)
		{
			OnSelectionCancelled();
		}

		if (!DisableSFX)
		{
			GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuCancel);
		}
	}

	protected virtual void ChangeSelectionVertically(int dir)
	{
		if (CurrentList == null)
		{
			return;
		}

		int index = GetNextViableIndex(CurrentIndex, dir);
		// A wrap around the end counts as hitting the edge. With 5 selectable rows, at row 0
		// moving up (-1) returns row 4; Mathf.Sign(4) is 1, not -1, so hitBound is true. The
		// equality catches a column whose only selectable row wraps back to itself.
		bool hitBound = Mathf.Sign(index - CurrentIndex) != dir || index == CurrentIndex;

		if (hitBound && dir == -1 && ConnectedMenuTop)
		{
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate);

			ConnectedMenuTop.SetSelecting(true);
			// The search starts one column to the right of this menu's column, capped at the
			// target's column count, and steps left. From column 2 into a menu with 2 columns it
			// starts at 2 and lands on column 1, the target's last.
			ConnectedMenuTop.SelectList(ConnectedMenuTop.GetNextViableList(Mathf.Min(ConnectedMenuTop.ActiveListCount, CurrentListIndex + 1), -1), false);
			// Starting at 0 and stepping -1 wraps to the last row, so the target opens on its
			// bottom-most selectable row.
			ConnectedMenuTop.SelectByIndex(ConnectedMenuTop.GetNextViableIndex(0, -1));
			
			SetSelecting(false);
		}
		else if (hitBound && dir == 1 && ConnectedMenuBottom)
		{
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate);

			ConnectedMenuBottom.SetSelecting(true);
			ConnectedMenuBottom.SelectList(ConnectedMenuBottom.GetNextViableList(Mathf.Min(ConnectedMenuBottom.ActiveListCount, CurrentListIndex + 1), -1), false);
			// Starting at -1 and stepping +1 checks row 0 first, so the target opens on its
			// top-most selectable row.
			ConnectedMenuBottom.SelectByIndex(ConnectedMenuBottom.GetNextViableIndex(-1, 1));
			
			SetSelecting(false);
		}
		else if (hitBound && SpecialBehaviorOnVerticalBounds)
		{
			// Vertical edges report the negated direction, so moving up past the top passes +1.
			// Horizontal edges pass dir unchanged.
			OnReachedBounds(-dir);
		}
		else if (index != CurrentIndex)
		{
			SelectByIndex(index, true);
			GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuNavigate);
		}
	}

	protected virtual void ChangeSelectionHorizontaly(int dir)
	{
		int listIndex = GetNextViableList(CurrentListIndex, dir);
		bool hitBound = Mathf.Sign(listIndex - CurrentListIndex) != dir || listIndex == CurrentListIndex;

		if (hitBound && dir == -1 && ConnectedMenuLeft)
		{
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate);

			ConnectedMenuLeft.SetSelecting(true);
			// Starting at 0 and stepping left wraps to the target's last column, so selection
			// lands on its right-most viable column.
			ConnectedMenuLeft.SelectList(ConnectedMenuLeft.GetNextViableList(0, dir), false);
			// Tries the same row as here first, capped at the target column's length, and then
			// searches upward.
			ConnectedMenuLeft.SelectByIndex(ConnectedMenuLeft.GetNextViableIndex(Mathf.Min(ConnectedMenuLeft.CurrentList.Count, CurrentIndex + 1), -1));

			SetSelecting(false);
		}
		else if (hitBound && dir == 1 && ConnectedMenuRight)
		{
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate);

			ConnectedMenuRight.SetSelecting(true);
			ConnectedMenuRight.SelectList(ConnectedMenuRight.GetNextViableList(-1, dir), false);
			ConnectedMenuRight.SelectByIndex(ConnectedMenuRight.GetNextViableIndex(Mathf.Min(ConnectedMenuRight.CurrentList.Count, CurrentIndex + 1), -1));

			SetSelecting(false);
		}
		else if (hitBound && SpecialBehaviorOnHorizontalBounds)
		{
			OnReachedBounds(dir);
		}
		else if (listIndex != CurrentListIndex)
		{
			SelectList(listIndex, true);
			GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuNavigate);

			if (ExpandableItems)
			{
				// A column change moves the expanded column, so every item has to be laid out
				// again.
				UpdateItemPositions(true);
			}
		}
	}

	public void UpdateItemPositions(bool animate = false)
	{
		if (FixedItemPositions)
		{
			return;
		}

		MenuListItem item;
		for (int i = 0; i < ActiveListCount; i++)
		{
			for (int j = 0; j < Lists[i].Count; j++)
			{
				item = Lists[i][j];

				bool foundedList = i == CurrentListIndex;

				// When items are not expandable, every column is shown expanded.
				item.SetExpanded(foundedList || !ExpandableItems, animate);

				var targetPos = item.transform.localPosition;

				float computedShrinkedW = item.ShrinkedItemSize.x;
				float computedTotalW = item.ExpandedItemSize.x + (ActiveListCount - 1) * item.ShrinkedItemSize.x;

				// With a width cap and more than three columns, the collapsed width shrinks. The n
				// columns next to the expanded one (one at an edge, two otherwise) keep full
				// collapsed width, and the rest share what is left. Example: MaxWidth 260,
				// expanded 100, collapsed 50, 5 columns, current column 2 gives (260 - 100 - 2*50)
				// / (5 - 1 - 2) = 30.
				if (MaxWidth > 0 && ActiveListCount > 3)
				{
					computedTotalW = Mathf.Min(MaxWidth, computedTotalW);
					int n = CurrentListIndex == 0 || CurrentListIndex + 1 == ActiveListCount ? 1 : 2;
					computedShrinkedW = Mathf.Min(computedShrinkedW, (MaxWidth - item.ExpandedItemSize.x - item.ShrinkedItemSize.x * n) / (ActiveListCount - 1 - n));
				}

				if (foundedList)
				{
					// With the example above, the middle column 2 sits at (2 - 2) * 30 = 0. At the
					// first or last column the offset is shifted by half the lost width so that
					// the expanded column stays inside the cap.
					targetPos.x = (CurrentListIndex - (ActiveListCount - 1) / 2f) * computedShrinkedW;
					if (CurrentListIndex == 0)
					{
						targetPos.x -= (item.ShrinkedItemSize.x - computedShrinkedW) / 2f;
					}
					else if (CurrentListIndex + 1 == ActiveListCount)
					{
						targetPos.x += (item.ShrinkedItemSize.x - computedShrinkedW) / 2f;
					}
				}
				else if (i < CurrentListIndex) // left lists
				{
					// Left columns are packed from the left edge: column 0 at -130 + 0 + 25 = -105
					// and column 1 at -130 + 30 + 25 = -75 in the example.
					targetPos.x = -computedTotalW / 2f + i * computedShrinkedW + 0.5f * item.ShrinkedItemSize.x;
				}
				else // right lists
				{
					float t = ActiveListCount - i - 1;
					// Right columns are mirrored from the right edge: column 4 at 130 - 0 - 25 =
					// 105 and column 3 at 130 - 30 - 25 = 75.
					targetPos.x = computedTotalW / 2f - t * computedShrinkedW - 0.5f * item.ShrinkedItemSize.x;
				}
				targetPos.x = Mathf.RoundToInt(targetPos.x);

				// Rows are centred vertically with row 0 highest: with 5 per column, row 0 sits at
				// +2 row heights and row 4 at -2.
				targetPos.y = ((MaxItemsPerList - 1) / 2f - j) * item.ExpandedItemSize.y;
				// Each column gets its own depth, increasing slightly with the column index.
				targetPos.z = -0.1f + i * 0.001f;

				if (animate)
				{
					PositionTween.StartTween(item.gameObject, item.transform.localPosition, targetPos, 0.08f);
				}
				else
				{
					// Any running tween is ended before the position is set directly, so the tween
					// cannot move the item back afterwards.
					PositionTween.EndTween(item.gameObject);
					item.transform.localPosition = targetPos;
				}
			}
		}
	}

	public List<MenuListItem> CreateList()
	{
		var list = new List<MenuListItem>();
		Lists.Add(list);
		return list;
	}

	public void FillList(List<MenuListItem> list)
	{
		for (int i = 0; i < MaxItemsPerList; i++)
		{
			var obj = Instantiate(MenuItemPrefab);
			// Passing false keeps the prefab's local layout under RootElement instead of its world
			// position.
			obj.transform.SetParent(RootElement.transform, false);

			MenuListItem item = obj.GetComponent<MenuListItem>();
			list.Add(item);
			// New slots start empty and only show content once a displayable or text is assigned.
			item.SetDisplayable(null);
		}
	}

	public void SelectList(int listIndex, bool animate = false, int itemIndex = -1)
	{
		if (Lists.Count == 0)
		{
			SelectNothing();
			return;
		}

		if (CurrentList != null && CurrentIndex < CurrentList.Count && CurrentSelected)
		{
			CurrentSelected.IsSelected = false;
			lastSelectedItem = CurrentSelected;
		}

		CurrentList = Lists[listIndex];
		CurrentListIndex = listIndex;

		if (CurrentList.Count > 0)
		{
			// An explicit row is used even if that row is not selectable.
			if (itemIndex >= 0 && itemIndex < Lists[listIndex].Count)
			{
				SelectByIndex(itemIndex, animate);
			}
			else
			{
				if (!HasValidItems())
				{
					SelectNothing();
				}
				else
				{
					int index;
					// Otherwise the row is kept as close as possible. Rows in the upper half
					// search downward from the current row: at row 1 of 5 the call checks 1, then
					// 2. Lower rows search upward: at row 3 it checks 3, then 2.
					if (CurrentIndex < CurrentList.Count / 2)
					{
						index = GetNextViableIndex(CurrentIndex - 1, 1);
					}
					else
					{
						index = GetNextViableIndex(CurrentIndex + 1, -1);
					}
					SelectByIndex(index, animate);
				}
			}
		}
	}

	public void SelectNothing()
	{
		CurrentIndex = -1;
		// Selecting stays on with nothing highlighted, so Cancel still reaches the menu while the
		// highlight is hidden.
		SetSelecting(true, 0f);
		SelectionView.SetEnabled(false);
	}

	protected bool HasValidItems()
	{
		for (int i = 0; i < CurrentList.Count; i++)
		{
			if (CurrentList[i].IsSelectable)
			{
				return true;
			}
		}
		return false;
	}

	public int GetNextViableList(int listIndex, int dir)
	{
		int index = listIndex + dir;
		if (index < 0)
		{
			index = Lists.Count - 1;
		}
		else if (index >= Lists.Count)
		{
			index = 0;
		}
		
		bool hasItems = HasListSelectableItems(index);
		// A column is also skipped when its item at the current row is the very item already
		// highlighted.
		bool forced = hasItems && index != CurrentListIndex && Lists[index].Count > CurrentIndex && CurrentSelected == Lists[index][CurrentIndex];

		if (hasItems && !forced)
		{
			return index;
		}
		else
		{
			// Recursion continues in the same direction and wraps at both ends until a column
			// qualifies.
			return GetNextViableList(index, dir);
		}
	}
	
	protected bool HasListSelectableItems(int listIndex)
	{
		foreach(var i in Lists[listIndex])
			if (i.IsSelectable)
				return true;
		return false;
	}

	public int GetNextViableIndex(int originIndex, int direction = 1)
	{
		// The origin is not checked itself, which is why callers pass one step before the row they
		// want tried first. This needs CurrentList to be set.
		int nextIndex = originIndex + direction;
		if (nextIndex >= CurrentList.Count)
		{
			nextIndex = 0;
		}
		else if (nextIndex < 0)
		{
			nextIndex = CurrentList.Count - 1;
		}

		if (CurrentList[nextIndex].IsSelectable)
		{
			return nextIndex;
		}
		else
		{
			return GetNextViableIndex(nextIndex, direction);
		}

	}

	public void SelectDisplayable(IMenuListDisplayable displayable, bool animate = false)
	{
		foreach (var l in Lists)
		{
			for (int i = 0; i < l.Count; i++)
			{
				if (l[i].Displayable == displayable)
				{
					// Only the first match is used. If nothing matches, the selection does not
					// change.
					SelectList(Lists.IndexOf(l), animate, i);
					return;
				}
			}
		}
	}

	public void SelectMenuItem(MenuListItem menuItem, bool animate = false)
	{
		foreach (var l in Lists)
		{
			for (int i = 0; i < l.Count; i++)
			{
				if (l[i] == menuItem)
				{
					if (CurrentList != l && ExpandableItems)
					{
						SelectList(Lists.IndexOf(l), animate, i);
						UpdateItemPositions(animate);
					}
					else
					{
						SelectList(Lists.IndexOf(l), animate, i);
					}
					
					return;
				}
			}
		}
	}

	public virtual void SelectByIndex(int index, bool animate = false)
	{
		if (CurrentList == null)
		{
			// Falls back to column 0 without updating CurrentListIndex.
			CurrentList = Lists[0];
		}

		if (CurrentIndex < CurrentList.Count && CurrentSelected)
		{
			CurrentSelected.IsSelected = false;
		}
		CurrentList[index].IsSelected = true;
		CurrentIndex = index;

		// While not selecting, only the item flags change; the highlight and the hover callback
		// wait until SetSelecting(true) calls SelectComplete.
		if (IsSelecting)
		{
			SelectComplete(animate);
		}
	}

	public void SetPosition(Vector3 pos)
	{
		gameObject.transform.localPosition = pos;

		if (UseOpeningAnim)
		{
			OpeningAnim.OriginalRootPos = pos;
		}
	}

	void SelectComplete(bool animate)
	{
		if (OnItemHovered != null)
		{
			OnItemHovered(CurrentSelected);
		}
		// The highlight is moved to the new item and its animation restarted, after the hover
		// callback has run.
		SelectionView.SetTarget(CurrentSelected, animate);
		SelectionView.ResetAnim();
	}

	/// <summary>
	/// Re-checks the highlight after the content changes, and only while selecting.
	/// </summary>
	public void ValidateCurrentSelected()
	{
		if (!IsSelecting)
		{
			return;
		}

		if (DisplayableItemCount == 0)
		{
			SelectNothing();
		}
		else if (CurrentListIndex >= ActiveListCount)
		{
			// If the current column no longer exists, the last remaining item is chosen: 7 items
			// with 5 per column gives column 1, row (7 - 1) % 5 = 1.
			SelectList(ActiveListCount - 1, false, (DisplayableItemCount - 1) % MaxItemsPerList);
			UpdateItemPositions(false);
		}
		else if (CurrentSelected == null)
		{
			SelectList(CurrentListIndex);
		}
		else if (!CurrentSelected.IsSelectable)
		{
			// An unselectable highlight moves upward to the nearest selectable row, wrapping if
			// needed.
			SelectByIndex(GetNextViableIndex(CurrentIndex, -1));
		}
	}

	public bool IsInteractive()
	{
		// Input is ignored while the buff info overlay is open, even for a menu that is selecting.
		return IsSelecting &&  InputEnabled && !UIController.Instance.BuffInfoOverlay.IsOpen;
	}

	void SelectCurrent()
	{
		ItemSelected(CurrentSelected);
	}

	public void TrySelectCurrent()
	{
		// Lets other code trigger the same action as the Confirm key, under the same conditions.
		if (CurrentSelected != null && IsInteractive())
		{
			SelectCurrent();
		}
	}

	public void AddConnectedHoverList(MenuList connectedList)
	{
		if (connectedList == null)
		{
			return;
		}
		if (ConnectedHoverLists == null)
		{
			ConnectedHoverLists = new List<MenuList>();
		}
		// The same menu can be added more than once.
		ConnectedHoverLists.Add(connectedList);
	}

	public void ClearConnectedHoverList()
	{
		if (ConnectedHoverLists != null)
		{
			ConnectedHoverLists.Clear();
		}
	}
}
