/*
 * Runs the in-game inventory screen. Open picks a mode, FillItems rebuilds the paged list from the
 * player's inventory for the current category or selection mode, and the list's selection
 * callbacks route an item to hatching, monster targeting or direct use. In Normal mode the player
 * steps through nine categories with the side keys or by paging past either end of the list; each
 * switch slides the list out, waits 0.05 seconds, refills it and slides it back in. In the food
 * and consumable selection modes the categories are hidden, the background is narrowed and items
 * act on the monster shown in the monster menu. The list is locked while a popup or submenu is
 * pending.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InventoryMenu : MonoBehaviour
{
	/// <summary>
	/// Set on each selection in OnItemSelected, and read again by the consumable confirmation steps
	/// after a popup or selector returns.
	/// </summary>
	public InventoryItem CurrentSelectedItem { get; protected set; }

	public tk2dTiledSprite Header;
	public tk2dSlicedSprite Background;
	public ItemTooltip ItemTooltip;
	public MenuList MenuList;
	public Vector2 BorderSize;

	public List<InventoryCategory> Categories;
	public GameObject CategoriesRoot;
	public GameObject InventoryHeader;

	/// <summary>
	/// Horizontal shift applied to the list root while items are shown. The width modifier narrows
	/// the background in the selection modes, and half of it moves the list to match.
	/// </summary>
	public float InventoryRootOffset = -150;
	public float MonsterInventoryWidthModifier = -72f;

	public tk2dTextMesh EmptyText;

	public PagedMenuList PagedMenuList;

	/// <summary>
	/// Order matters: SelectNextCategory wraps by integer value between the first entry and
	/// Accessories, and the slide direction compares these values.
	/// </summary>
	public enum ECategory
	{
		Eggs,
		Consumables,
		Food,
		CombatConsumables,
		CraftMaterials,
		Catalysts,
		UniqueItems,
		Weapons,
		Accessories
	}

	public enum EOpenType
	{
		Normal,
		SelectFood,
		SelectConsumable
	}

	protected EOpenType openType;
	protected ECategory currentCategory;
	protected ECategory nextCategory;

	/// <summary>
	/// When the list has no items, the list stays at its cached position. Otherwise it moves by 9
	/// units per active list. With the default fields and 3 active lists, Normal gives -150 + 27 =
	/// -123, and the selection modes subtract -72/2, giving -87.
	/// </summary>
	protected Vector3 AdjustedRootPos
	{
		get
		{
			if (MenuList.DisplayableItemCount == 0)
			{
				return originalRootPos;
			}

			if (openType == EOpenType.Normal)
			{
				return originalRootPos + new Vector3(InventoryRootOffset + MenuList.ActiveListCount*9, 0, 0);
			}
			else
			{
				return originalRootPos + new Vector3(InventoryRootOffset + MenuList.ActiveListCount*9 - MonsterInventoryWidthModifier/2, 0, 0);
			}
		}
	}

	protected Vector3 originalRootPos;
	protected Vector2 originalBackgroundDimensions;

	protected bool isOpen;

	/// <summary>
	/// Set when the user leaves a category through its left edge, so the neighbouring category
	/// opens at its last list. Each SelectNextCategory clears it first.
	/// </summary>
	protected bool selectRightMostList;

	private void Start()
	{
		// The menu stays hidden until Open is called.
		gameObject.SetActive(false);
	}

	private void Awake()
	{
		// Caches the root position and background size before Open or any tween changes them, so
		// later layouts are always computed from the scene values.
		MenuList.OnItemHovered = OnItemHovered;
		MenuList.OnSelectionCancelled = OnSelectionCancelled;
		MenuList.OnItemSelected = OnItemSelected;
		PagedMenuList.OnShowDisplayable = OnItemShown;
		PagedMenuList.OnShowPage = OnShowPage;

		originalRootPos = MenuList.RootElement.transform.localPosition;
		originalBackgroundDimensions = Background.dimensions;

		for (int i = 0; i < Categories.Count; i++)
		{
			Categories[i].Index = i;
		}
	}

	public void Open(EOpenType openType = EOpenType.Normal)
	{
		this.openType = openType;

		UIController.Instance.ShadeLayer.Show(gameObject);

		// Each Open restarts at Eggs, whatever category was shown last.
		currentCategory = ECategory.Eggs;
		for (int i = 0; i < Categories.Count; i++)
		{
			Categories[i].SetExpanded((int)currentCategory, false);
		}

		// Only Normal mode lets paging past either end move to the neighbouring category. The
		// selection modes show a single list, so the callback is cleared.
		if (openType == EOpenType.Normal)
		{
			PagedMenuList.OnReachedBounds = OnReachedBounds; 
		}
		else
		{
			PagedMenuList.OnReachedBounds = null;
		}

		isOpen = true;
		CategoriesRoot.SetActive(openType == EOpenType.Normal);
		InventoryHeader.SetActive(openType != EOpenType.Normal);

		// In the selection modes the background is MonsterInventoryWidthModifier wider, which is
		// 72 units narrower with the default of -72.
		Background.dimensions = openType == EOpenType.Normal ? originalBackgroundDimensions : 
            new Vector2(originalBackgroundDimensions.x + MonsterInventoryWidthModifier, originalBackgroundDimensions.y);

		FillItems();

		PagedMenuList.Open(true, false);
	}

	private void OnShowPage()
	{
		// Each shown page recomputes the root position, because the item and list counts can
		// change, and also stores it as the paged list's base position.
		MenuList.RootElement.transform.localPosition = AdjustedRootPos;
		PagedMenuList.OriginalRootPos = AdjustedRootPos;
	}

	protected void FillItems()
	{
		PagedMenuList.Clear();

		// In Normal mode the content depends on the category. Otherwise it depends only on the
		// mode, and currentCategory is ignored.
		if (openType == EOpenType.Normal)
		{
			switch (currentCategory)
			{
				case ECategory.Eggs:
					AddItemList(PlayerController.Instance.Inventory.Eggs);
					break;

				case ECategory.Consumables:
					AddConsumableItems(false);
					break;

				case ECategory.Food:
					AddFoodItems();
					break;

				case ECategory.CombatConsumables:
					AddItemList(PlayerController.Instance.Inventory.CombatConsumables);
					break;

				case ECategory.CraftMaterials:
					AddItemList(PlayerController.Instance.Inventory.CraftMaterials);
					break;

				case ECategory.Catalysts:
					AddItemList(PlayerController.Instance.Inventory.Catalysts);
					break;

				case ECategory.UniqueItems:
					// Keys and uniques share one category, with keys listed first.
					AddItemList(PlayerController.Instance.Inventory.Keys);
					AddItemList(PlayerController.Instance.Inventory.Uniques);
					break;

				case ECategory.Weapons:
					AddWeaponItems();
					break;

				case ECategory.Accessories:
					AddAccessorieItems();
					break;
			}
		}
		else
		{
			if (openType == EOpenType.SelectFood)
			{
				AddFoodItems();
			}
			else if (openType == EOpenType.SelectConsumable)
			{
				AddConsumableItems(true);
			}
		}

		// An empty result shows the empty text and closes the tooltip, because no item gets
		// hovered.
		EmptyText.gameObject.SetActive(PagedMenuList.Displayables.Count == 0);

		if (PagedMenuList.Displayables.Count == 0)
		{
			OnItemHovered(null);
		}
	}

	protected void AddItemList(List<InventoryItem> itemList)
	{
		foreach (InventoryItem inventoryItem in itemList)
		{
			PagedMenuList.AddDisplayable(inventoryItem);
		}
	}

	/// <summary>
	/// Runs as each item is shown. In the selection modes a consumable is greyed out unless it can
	/// be used on the monster in the monster menu; every other item is greyed out if it cannot be
	/// used from the inventory.
	/// </summary>
	private void OnItemShown(IMenuListDisplayable displayable, MenuListItem menuItem)
	{
		InventoryItem inventoryItem = displayable as InventoryItem;

		Utils.AdjustInventoryText(menuItem, inventoryItem);

		if (inventoryItem.Item is Consumable && openType != EOpenType.Normal)
		{
			Monster monster = IngameMenuController.Instance.MonsterMenu.Monster.GetMonster();
			menuItem.SetDisabled(!inventoryItem.Consumable.CanBeUsedOnMonster(monster));
		}
		else
		{
			menuItem.SetDisabled(!inventoryItem.Item.CanUseInInventory());
		}
	}

	/// <summary>
	/// Food and other consumables share one inventory list. A non-null Food splits them, so each
	/// consumable appears in exactly one of these two views.
	/// </summary>
	protected void AddFoodItems()
	{
		foreach (InventoryItem inventoryItem in PlayerController.Instance.Inventory.Consumables)
		{
			if (inventoryItem.Food != null)
			{
				PagedMenuList.AddDisplayable(inventoryItem);
			}
		}
	}

	protected void AddConsumableItems(bool onlyMonsterItems)
	{
		foreach (InventoryItem inventoryItem in PlayerController.Instance.Inventory.Consumables)
		{
			if (inventoryItem.Food == null)
			{
				// With onlyMonsterItems, only consumables that need a target are listed. Otherwise
				// every non-food consumable is listed.
				if (inventoryItem.Consumable.NeedsTarget || !onlyMonsterItems)
				{
					PagedMenuList.AddDisplayable(inventoryItem);
				}
			}
		}
	}

	protected void AddWeaponItems()
	{
		foreach (InventoryItem inventoryItem in PlayerController.Instance.Inventory.Equipment)
		{
			if (inventoryItem.Equipment.Type == Equipment.EquipmentType.Weapon)
			{
				PagedMenuList.AddDisplayable(inventoryItem);
			}
		}
	}

	/// <summary>
	/// Any equipment that is not a weapon counts as an accessory.
	/// </summary>
	protected void AddAccessorieItems()
	{
		foreach (InventoryItem inventoryItem in PlayerController.Instance.Inventory.Equipment)
		{
			if (inventoryItem.Equipment.Type != Equipment.EquipmentType.Weapon)
			{
				PagedMenuList.AddDisplayable(inventoryItem);
			}
		}
	}

	/// <summary>
	/// Besides hiding this screen, hands control back to the in-game menu and closes the monster
	/// selector info panel.
	/// </summary>
	public void Close()
	{
		UIController.Instance.ShadeLayer.Hide(gameObject);

		isOpen = false;

		MenuList.Close(true, false);
		ItemTooltip.Close();
		ItemTooltip.gameObject.SetActive(false);

		UIController.Instance.IngameMenu.ReturnFromSubmenu();
		IngameMenuController.Instance.MonsterSelector.SelectorInfo.Close();
	}

	private void Update()
	{
		if (IsInteractive() && openType == EOpenType.Normal)
		{
			// The monster keys always switch categories. Plain left and right only do so when the
			// list is empty, because otherwise the list uses them.
			if (InputController.Instance.GetKeyDown(EInputType.RightMonster) || (MenuList.DisplayableItemCount == 0 && InputController.Instance.GetKeyDown(EInputType.Right)))
			{
				SelectNextCategory(1);
			}
			else if (InputController.Instance.GetKeyDown(EInputType.LeftMonster) || (MenuList.DisplayableItemCount == 0 && InputController.Instance.GetKeyDown(EInputType.Left)))
			{
				SelectNextCategory(-1);
			}
		}
	}

	/// <summary>
	/// Input counts only while the menu is open, the game state allows menu input, and the list is
	/// selecting and not locked.
	/// </summary>
	private bool IsInteractive()
	{
		return isOpen && GameStateManager.Instance.IsInputAllowed(GameStateManager.GameStates.IngameMenu) && MenuList.IsSelecting && !MenuList.IsLocked;
	}

	protected void OnSelectionCancelled()
	{
		Close();
	}

	protected void OnItemHovered(MenuListItem item)
	{
		if(item == null || item.Displayable == null)
		{
			ItemTooltip.Close();
			return;
		}

		ItemTooltip.Open((item.Displayable as InventoryItem).Item, (item.Displayable as InventoryItem).Variation);
	}

	/// <summary>
	/// Locks the list before branching, so it can't move while a popup or selector is pending;
	/// ReturnFromSubmenu or the confirm and cancel paths unlock it.
	/// </summary>
	protected void OnItemSelected(MenuListItem item)
	{
		CurrentSelectedItem = item.Displayable as InventoryItem;

		MenuList.SetLocked(true);

		if (CurrentSelectedItem.Item is Egg)
		{
			Monster reference = (CurrentSelectedItem.Item as Egg).Monster.GetComponent<Monster>();
			string title = string.Format(Utils.LOCA("Hatch {0} Egg?", ELoca.UI), reference.GetName());
			string text = string.Format(Utils.LOCA("Hatch Egg to receive a {0}?", ELoca.UI), GameDefines.FormatTextAsInfo(reference.GetName()));

			// The egg's Variation picks the light- or dark-shifted wording. Any other value keeps
			// the plain text set above.
			if (CurrentSelectedItem.Variation == (int)EShift.Light)
			{
				title = string.Format(Utils.LOCA("Hatch light-shifted {0} Egg?", ELoca.UI), reference.GetName());
				text = string.Format(Utils.LOCA("Hatch Egg to receive a light-shifted {0}?", ELoca.UI), GameDefines.FormatTextAsInfo(reference.GetName()));
			}
			else if(CurrentSelectedItem.Variation == (int)EShift.Dark)
			{
				title = string.Format(Utils.LOCA("Hatch dark-shifted {0} Egg?", ELoca.UI), reference.GetName());
				text = string.Format(Utils.LOCA("Hatch Egg to receive a dark-shifted {0}?", ELoca.UI), GameDefines.FormatTextAsInfo(reference.GetName()));
			}
			// Confirming continues in OnConfirmHatch, and cancelling unlocks the list through
			// ReturnFromSubmenu.
			PopupController.Instance.ShowHatchRequest(title, text, OnConfirmHatch, ReturnFromSubmenu, reference, (EShift)CurrentSelectedItem.Variation);
		}
		else if (CurrentSelectedItem.Item is Consumable)
		{
			if (CurrentSelectedItem.Consumable.NeedsTarget)
			{
				// Normal mode lets the player pick the target monster. SelectFood uses the item at
				// once on the monster in the monster menu.
				if (openType == EOpenType.Normal)
				{
					IngameMenuController.Instance.MonsterSelector.Open(MonsterSelector.MonsterSelectType.SelectItemTarget, null);
				}
				else if (openType == EOpenType.SelectFood)
				{
					ConfirmUseConsumable(true);
				}
				else if (openType == EOpenType.SelectConsumable)
				{
					Monster monster = IngameMenuController.Instance.MonsterMenu.Monster.GetMonster();
					ShiftStone shiftStone = IngameMenuController.Instance.Inventory.CurrentSelectedItem.Item as ShiftStone;

					// Shift stones other than ClearStone open the shift selector. Any other
					// targeted consumable asks for confirmation, which continues in
					// ConfirmUseConsumable or CancelUseConsumable.
					if (shiftStone != null &&
						shiftStone.StoneType != ShiftStone.EStoneType.ClearStone)
					{
						MenuList.SetLocked(true);
						IngameMenuController.Instance.ShiftSelector.Open(monster, shiftStone);
						SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
					}
					else
					{
						MenuList.SetLocked(true);
						PopupController.Instance.ShowRequest(Utils.LOCA("Confirmation", ELoca.UI),
						 string.Format(Utils.LOCA("Use {0}?", ELoca.UI), GameDefines.FormatTextAsInfo(IngameMenuController.Instance.Inventory.CurrentSelectedItem.Item.GetName())),
						 ConfirmUseConsumable,
						 CancelUseConsumable, false);

						SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
					}
				}
			}
			else
			{
				// Consumables that need no target are used directly, with no confirmation.
				CurrentSelectedItem.Consumable.Use();
			}
		}
	}

	/// <summary>
	/// SelectNextCategory clears selectRightMostList, so it must be set afterwards. UpdateItems
	/// reads it 0.05 s later, when the timer fires.
	/// </summary>
	public void OnReachedBounds(int direction)
	{
		SelectNextCategory(direction);
		if (direction < 0)
		{
			selectRightMostList = true;
		}
	}

	/// <summary>
	/// Wraps around: Eggs with -1 gives Accessories, and Accessories with +1 gives Eggs.
	/// </summary>
	public void SelectNextCategory(int direction)
	{
		selectRightMostList = false;

		int categoryIndex = (int)currentCategory + direction;
		if (categoryIndex < 0)
		{
			categoryIndex = (int)ECategory.Accessories;
		}
		else if (categoryIndex > (int)ECategory.Accessories)
		{
			categoryIndex = 0;
		}
		SelectCategory(categoryIndex);
	}

	public void SelectCategory(int category)
	{
		// Ignored while a switch is in progress, because SetSelecting(false) below makes
		// IsInteractive false until the list reopens.
		if(!IsInteractive())
		{
			return;
		}

		if (category != (int)currentCategory)
		{
			// Compares indices, not the key pressed. Wrapping from Accessories (8) to Eggs (0)
			// therefore gives -1 and slides the same way as a left move.
			int direction = ((int)currentCategory < category ? 1 : -1);
			nextCategory = (ECategory)category;
			// Slides the list 100 units away from the new category over 0.05 s, matching the timer
			// below, so UpdateItems refills the list once it is off to the side.
			PositionTween.StartTween(MenuList.RootElement, AdjustedRootPos, AdjustedRootPos + new Vector3(-direction*100, 0, 0), 0.05f, PositionTween.Type.Linear);
			MenuList.SetSelecting(false);
			Timer.StartTimer(gameObject, 0.05f, UpdateItems);
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate);

			for (int i = 0; i < Categories.Count; i++)
			{
				Categories[i].SetExpanded((int)nextCategory, true);
			}
		}
	}

	private void UpdateItems()
	{
		// Direction must be computed before currentCategory is overwritten, otherwise it would
		// always be -1.
		int direction = ((int)currentCategory < (int)nextCategory ? 1 : -1);
		currentCategory = nextCategory;
		FillItems();

		// Reopens at the rightmost list when the switch came from the left edge, so the user
		// continues from the adjacent end.
		PagedMenuList.Open(false, selectRightMostList);

		// Slides back in from the side opposite to where the old list left.
		PositionTween.StartTween(MenuList.RootElement, AdjustedRootPos + new Vector3(direction*100, 0, 0), AdjustedRootPos, 0.05f, PositionTween.Type.Linear);
	}

	/// <summary>
	/// Parameterless form used as the confirmation popup callback. It never requests food info.
	/// </summary>
	public void ConfirmUseConsumable()
	{
		ConfirmUseConsumable(false);
	}

	/// <summary>
	/// Uses the selected item on the monster in the monster menu, removes it from the inventory,
	/// shows the monster's info panel, then unlocks and refreshes the list.
	/// </summary>
	private void ConfirmUseConsumable(bool isFoodInfo)
	{
		Monster monster = IngameMenuController.Instance.MonsterMenu.Monster.GetMonster();
		CurrentSelectedItem.Consumable.Use(monster);
		PlayerController.Instance.Inventory.RemoveItem(IngameMenuController.Instance.Inventory.CurrentSelectedItem.Item);
		IngameMenuController.Instance.MonsterSelector.SelectorInfo.Open(monster, isFoodInfo);
		SFXController.Instance.PlaySFX(IngameMenuController.Instance.MonsterSelector.SFXUseItem);
		MenuList.SetLocked(false);

		QuitConsumableAction();
	}

	public void CancelUseConsumable()
	{
		MenuList.SetLocked(false);
	}

	public void QuitConsumableAction()
	{
		// The hovered item is captured before FillItems rebuilds the list, so it can be reselected
		// or its removal detected afterwards.
		InventoryItem prevItem = MenuList.CurrentSelected.Displayable as InventoryItem;
		FillItems();
		ReturnFromSubmenu();
		ItemConsumed(prevItem);
	}

	protected void OnConfirmHatch()
	{
		InventoryItem inventoryitem = MenuList.CurrentSelected.Displayable as InventoryItem;
		// Adds the egg's monster with the egg's shift variation, then asks for a name, defaulting
		// to the monster's current name.
		PlayerController.Instance.Monsters.AddMonsterByPrefab(inventoryitem.Egg.Monster, (EShift)inventoryitem.Variation);
		UIController.Instance.NameMenu.Open(Utils.LOCA("Name Monster", ELoca.UI), PlayerController.Instance.Monsters.RecentlyAddedMonster.GetName(), OnConfirmName);
	}

	protected void OnConfirmName(string name)
	{
		PlayerController.Instance.Monsters.RecentlyAddedMonster.NameMonster(name);
		InventoryItem inventoryItem = MenuList.CurrentSelected.Displayable as InventoryItem;
		// Removes exactly one egg of this variation, and only after naming is confirmed.
		PlayerController.Instance.Inventory.RemoveItem(inventoryItem.Item, 1, inventoryItem.Variation);
		FillItems();

		// Updates item positions after the refill, before the list is unlocked.
		MenuList.UpdateItemPositions(false);

		ReturnFromSubmenu();
		ItemConsumed(inventoryItem);
	}

	private void ItemConsumed(InventoryItem inventoryItem)
	{
		// At zero quantity the item is no longer in the list, so the paged list must fix its
		// selection. Otherwise the same item stays selected, and the tooltip follows either way.
		if (inventoryItem.Quantity == 0)
		{
			PagedMenuList.ValidateCurrentSelected();
		}
		else
		{
			PagedMenuList.SelectDisplayable(inventoryItem);
		}
		OnItemHovered(MenuList.CurrentSelected);
	}

	public void ReturnFromSubmenu()
	{
		MenuList.SetLocked(false);
	}
}
