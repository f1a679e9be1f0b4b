/*
 * Equipment upgrade screen that lists upgradable items and applies an upgrade in exchange for its
 * listed materials. UpdateMenuList fills a paged list with items equipped on active monsters, then
 * inactive ones, recording each owner in a parallel list, and then appends inventory equipment
 * that has an upgrade target and materials. OnShowItem relies on that order to tell equipped
 * entries from inventory entries and enables only affordable upgrades. Hovering shows current and
 * upgraded tooltips plus owned versus required material counts. Confirming the popup performs the
 * upgrade, consumes the materials and rebuilds the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeMenu : MonoBehaviour
	{	
		/// <summary>
		/// Owner of each equipped entry, at the same index as that entry in PagedItemList;
		/// inventory entries come after all of them and have no owner here.
		/// </summary>
		protected List<Monster> owner = new List<Monster>();

		public MenuList ItemList;

		public PagedMenuList PagedItemList;

		public MenuList MaterialList;

		public ItemTooltip ItemTooltip;

		public ItemTooltip UpgradeTooltip;

		public tk2dSlicedSprite Background;

		public tk2dTiledSprite Header;

		public tk2dSlicedSprite MaterialBackground;

		public tk2dTiledSprite MaterialHeader;

		public GameObject ArrowContainer;

		private void Awake()
		{
			this.ItemList.OnItemHovered = new MenuList.ItemHoveredFunction(this.OnItemHovered);
			this.ItemList.OnSelectionCancelled = new MenuList.SelectionCancelledFunction(this.Close);
			this.ItemList.OnItemSelected = new MenuList.ItemSelectedFunction(this.OnItemSelected);
			this.PagedItemList.OnShowDisplayable = new PagedMenuList.ShowDisplayableFunction(this.OnShowItem);
			this.PagedItemList.OnShowPage = new PagedMenuList.ShowPageFunction(this.OnShowPage);
		}

		private void Start()
		{
			base.gameObject.SetActive(false);
		}

		public void Open()
		{
			this.UpdateMenuList();
			this.PagedItemList.Open(true, false);
			this.MaterialList.OpeningAnim.Open(true);
			base.gameObject.SetActive(true);
			// Paired with EndCinematic in Close, which is also the list's cancel handler.
			GameStateManager.Instance.StartCinematic(this, false);
		}

		private void UpdateMenuList()
		{
			this.PagedItemList.Clear();
			this.owner.Clear();
			foreach (Monster monster in PlayerController.Instance.Monsters.Active)
			{
				this.DisplayMonsterEquipment(monster);
			}
			foreach (Monster inactiveMonster in PlayerController.Instance.Monsters.Inactive)
			{
				this.DisplayMonsterEquipment(inactiveMonster);
			}
			foreach (InventoryItem inventoryItem in PlayerController.Instance.Inventory.Equipment)
			{
				// Inventory equipment is listed only if it can be upgraded, whereas equipped items
				// are always listed and show as disabled or max upgrade.
				if (inventoryItem.Equipment.UpgradesTo != null && inventoryItem.Equipment.UpgradeMaterials.Count > 0)
				{
					this.PagedItemList.AddDisplayable(inventoryItem);
				}
			}
		}

		private void OnShowPage()
		{
			// Background width follows the list's total width plus a 10-unit margin, and the
			// header is 6 narrower than that.
			this.Background.dimensions = new Vector2(this.ItemList.TotalSize.x + 10f, this.Background.dimensions.y);
			this.Header.dimensions = new Vector2(this.Background.dimensions.x - 6f, this.Header.dimensions.y);
		}

		protected void UpdateMenuItemAvailability(Equipment equipment, MenuListItem menuItem)
		{
			// Disabled when there is no upgrade, or when any material is owned in a smaller
			// quantity than required, e.g. 2 owned against 3 needed.
			if (equipment.UpgradesTo == null || equipment.UpgradeMaterials.Count == 0)
			{
				menuItem.SetDisabled(true);
				return;
			}
			foreach (ItemQuantity itemQuantity in equipment.UpgradeMaterials)
			{
				if (PlayerController.Instance.Inventory.GetItemQuantity(itemQuantity.Item.GetComponent<BaseItem>(), 0) < itemQuantity.Quantity)
				{
					menuItem.SetDisabled(true);
					return;
				}
			}
			menuItem.SetDisabled(false);
		}

		public void Close()
		{
			this.ItemList.Close(true, false);
			GameStateManager.Instance.EndCinematic(this);
			this.ItemTooltip.Close();
			this.UpgradeTooltip.Close();
			this.MaterialList.OpeningAnim.Close(false);
		}

		protected void DisplayMonsterEquipment(Monster monster)
		{
			this.DisplayEquipment(monster, monster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon));
			this.DisplayEquipment(monster, monster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon2));
			this.DisplayEquipment(monster, monster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie1));
			this.DisplayEquipment(monster, monster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie2));
			this.DisplayEquipment(monster, monster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie3));
			this.DisplayEquipment(monster, monster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie4));
		}

		protected void DisplayEquipment(Monster monster, Equipment equipment)
		{
			// Empty slots and the default weapon are skipped, and an owner is added only alongside
			// its entry so the indexes stay aligned.
			if (equipment != null && equipment.gameObject != PlayerController.Instance.Monsters.DefaultWeapon)
			{
				this.PagedItemList.AddDisplayable(equipment);
				this.owner.Add(monster);
			}
		}

		private void OnShowItem(IMenuListDisplayable displayable, MenuListItem menuItem)
		{
			// Turns the position on the page into a global index: with 8 items per list, 2 columns
			// and page 1, local 3 becomes 3 + 1*8*2 = 19.
			int ownerIndex = this.PagedItemList.IndexOfMenuItem(menuItem);
			if (ownerIndex >= 0)
			{
				ownerIndex += this.PagedItemList.CurrentPage * this.ItemList.MaxItemsPerList * this.PagedItemList.MaxColumns;
				// Indexes below owner.Count are equipped items, since those were added first;
				// anything beyond is an InventoryItem.
				if (ownerIndex < this.owner.Count)
				{
					menuItem.GetComponent<UpgradeMenuItem>().SetOwner(this.owner[ownerIndex]);
					menuItem.InfoText.gameObject.SetActive(false);
					this.UpdateMenuItemAvailability((Equipment)displayable, menuItem);
				}
				else
				{
					menuItem.GetComponent<UpgradeMenuItem>().SetOwner(null);
					menuItem.InfoText.gameObject.SetActive(true);
					this.UpdateMenuItemAvailability(((InventoryItem)displayable).Equipment, menuItem);
				}
			}
		}

		protected void OnItemSelected(MenuListItem menuItem)
		{
			// Locked so the list ignores input while the popup is open; the callback unlocks it
			// whatever the choice.
			this.ItemList.SetLocked(true);
			MultiChoicePopup.Instance.Open(true, new MultiChoicePopup.ConfirmDelegate(this.ConfirmedUpgradePopup), Utils.LOCA("Upgrade?", ELoca.UI), 0, new string[]
			{
				Utils.LOCA("Ok", ELoca.UI),
				Utils.LOCA("Cancel", ELoca.UI)
			});
		}

		protected void ConfirmedUpgradePopup(int index)
		{
			this.ItemList.SetLocked(false);
			if (index == 0)
			{
				MenuListItem currentSelected = this.ItemList.CurrentSelected;
				Equipment equipment = currentSelected.Displayable as Equipment;
				InventoryItem inventoryItem = currentSelected.Displayable as InventoryItem;
				if (equipment != null)
				{
					currentSelected.GetComponent<UpgradeMenuItem>().Monster.Equipment.UpgradeEquipment(equipment);
				}
				else
				{
					// An inventory item is upgraded by swapping one copy of it for one of its
					// UpgradesTo equipment.
					equipment = inventoryItem.Equipment;
					PlayerController.Instance.Inventory.RemoveItem(inventoryItem.Item, 1, 0);
					PlayerController.Instance.Inventory.AddItem(inventoryItem.Equipment.UpgradesTo.GetComponent<Equipment>(), 1, 0);
				}
				// Materials are taken from the pre-upgrade equipment, which equipment still refers
				// to in both branches.
				foreach (ItemQuantity itemQuantity in equipment.UpgradeMaterials)
				{
					PlayerController.Instance.Inventory.RemoveItem(itemQuantity.Item.GetComponent<BaseItem>(), itemQuantity.Quantity, 0);
				}
				SFXController.Instance.PlaySFX(SFXController.Instance.SFXBlacksmithing, 1f, 1f);
				// Rebuilds the entries, keeps the selection in range and re-runs the hover so
				// tooltips and material counts match the new state.
				this.UpdateMenuList();
				this.PagedItemList.ValidateCurrentSelected();
				this.OnItemHovered(this.ItemList.CurrentSelected);
				AchievementsManager.Instance.OnEquipmentUpgraded();
			}
		}

		protected void OnItemHovered(MenuListItem menuItem)
		{
			InventoryItem inventoryItem = menuItem.Displayable as InventoryItem;
			Equipment equipment = menuItem.Displayable as Equipment;
			if (inventoryItem != null)
			{
				equipment = inventoryItem.Equipment;
			}
			if (equipment != null)
			{
				this.ItemTooltip.Open(equipment, 0);
				if (equipment.UpgradesTo == null || equipment.UpgradeMaterials.Count == 0)
				{
					this.UpgradeTooltip.OpenText("-- " + Utils.LOCA("Max Upgrade", ELoca.UI) + " --");
					this.ArrowContainer.SetActive(false);
					this.MaterialList.gameObject.SetActive(false);
				}
				else
				{
					this.UpgradeTooltip.Open(equipment.UpgradesTo.GetComponent<Equipment>(), 0);
					this.ArrowContainer.SetActive(true);
					this.MaterialList.gameObject.SetActive(true);
					// Counts as multiline if a newline appears after the first character or the
					// estimated height exceeds 20; in that case, or if the weapon description is
					// non-empty, the arrow sits at y 24 instead of 30.
					bool isDescriptionMultiline = this.ItemTooltip.Description.text.IndexOf("\n") > 0 || this.ItemTooltip.Description.GetEstimatedMeshBoundsForString(this.ItemTooltip.Description.text).size.y > 20f;
					if (this.ItemTooltip.DescriptionWeapon.text != string.Empty | isDescriptionMultiline)
					{
						this.ArrowContainer.transform.localPosition = Utils.VectorChangeY(this.ArrowContainer.transform.localPosition, 24f);
					}
					else
					{
						this.ArrowContainer.transform.localPosition = Utils.VectorChangeY(this.ArrowContainer.transform.localPosition, 30f);
					}
				}
			}
			this.MaterialList.Clear();
			foreach (ItemQuantity itemQuantity in equipment.UpgradeMaterials)
			{
				MenuListItem menuListItem = this.MaterialList.AddDisplayable(itemQuantity.Item.GetComponent<BaseItem>(), -1, -1);
				menuListItem.InfoText.gameObject.SetActive(true);
				int ownedQuantity = PlayerController.Instance.Inventory.GetItemQuantity(itemQuantity.Item.GetComponent<BaseItem>(), 0);
				if (ownedQuantity >= itemQuantity.Quantity)
				{
					// Shown as owned/required; when short, the owned count is red, e.g. red "2"
					// then "/3".
					menuListItem.InfoText.text = ownedQuantity + "/" + itemQuantity.Quantity;
				}
				else
				{
					menuListItem.InfoText.text = GameDefines.FormatTextAsRed(ownedQuantity.ToString()) + "/" + itemQuantity.Quantity;
				}
			}
			// Resizes the material panel to the rebuilt list before its items are repositioned.
			Utils.AdjustSizeToMenu(this.MaterialList, this.MaterialBackground, this.MaterialHeader);
			this.MaterialList.UpdateItemPositions(false);
		}
	}
