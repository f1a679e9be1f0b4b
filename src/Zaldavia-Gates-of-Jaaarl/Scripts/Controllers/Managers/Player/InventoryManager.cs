/*
 * Holds the player's items in eight lists of InventoryItem, one per item category, chosen by the
 * item's runtime type in GetListByItemType. Adding, removing and quantity queries all go through
 * that selector and match entries on item reference plus variation, so each item and variation
 * pair forms one stack. New entries are inserted in level order and reported to
 * AchievementsManager. SaveGame flattens the lists into one save list, and LoadGame sorts saved
 * entries back into their lists by type.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryManager : MonoBehaviour {

	/// <summary>
	/// Prefabs whose BaseItem component InitStartSetup adds once each, at variation 0.
	/// </summary>
	public List<GameObject> StartingItems;

	public List<InventoryItem> CombatConsumables { get; protected set; }
	public List<InventoryItem> Consumables { get; protected set; }
	public List<InventoryItem> Equipment { get; protected set; }
	public List<InventoryItem> Keys { get; protected set; }
	public List<InventoryItem> Uniques { get; protected set; }
	public List<InventoryItem> Eggs { get; protected set; }
	public List<InventoryItem> CraftMaterials { get; protected set; }
	public List<InventoryItem> Catalysts { get; protected set; }

	/// <summary>
	/// Creates the eight lists that every other method reads; afterwards they are only emptied by
	/// Clear and never replaced.
	/// </summary>
	void Awake() {
		Equipment = new List<InventoryItem>();
		Keys = new List<InventoryItem>();
		Uniques = new List<InventoryItem>();
		CombatConsumables = new List<InventoryItem>();
		Eggs = new List<InventoryItem>();
		CraftMaterials = new List<InventoryItem>();
		Consumables = new List<InventoryItem>();
        Catalysts = new List<InventoryItem>();
	}

	/// <summary>
	/// Looks for the entry matching both the item reference and the variation; the same item at
	/// another variation is a separate entry, and an item that is not held gives 0.
	/// </summary>
	public int GetItemQuantity(BaseItem item, int variation = 0) {
		var list = GetListByItemType(item);
		foreach (var inv in list) {
			if (inv.Item == item && inv.Variation == variation) {
				return inv.Quantity;
			}
		}

		return 0;
	}

	public void InitStartSetup() {
		foreach (var item in StartingItems) {
			AddItem(item.GetComponent<BaseItem>(), 1, 0);
		}
	}

	/// <summary>
	/// Empties the lists in place, so references to the list objects stay valid.
	/// </summary>
	public void Clear() {
		CombatConsumables.Clear();
		Consumables.Clear();
		Equipment.Clear();
		Keys.Clear();
		Uniques.Clear();
		Eggs.Clear();
		CraftMaterials.Clear();
		Catalysts.Clear();
	}

	public void AddItem(BaseItem item, int quantity = 1, int variation = 0) {
		AddItemToList(GetListByItemType(item), item, quantity, variation);
	}

	/// <summary>
	/// Scans the whole list and remembers the last entry that should sort before the new item:
	/// equipment with a higher upgrade level, food with a higher level, or any food when the new
	/// item is not food. The new entry goes right after that entry, or first if there is none. E.g.
	/// upgrade levels [3, 2, 1] plus a new level-2 piece: only index 0 outranks it, so it lands at
	/// index 1, ahead of the existing 2.
	/// </summary>
	private void AddItemToList(List<InventoryItem> list, BaseItem item, int quantity = 1, int variation = 0) {
		var newItemIndex = -1;
		for (int i = 0; i < list.Count; i++) {
			if (list[i].Item is Equipment) {
				if (((Equipment) list[i].Item).GetUpgradeLevel() > ((Equipment)item).GetUpgradeLevel()) {
					newItemIndex = i;
				}
			}
			else if (list[i].Item is Food) {
				if (item is Food) {
					if (((Food) list[i].Item).Level > ((Food) item).Level) {
						newItemIndex = i;
					}
				}
				else {
					newItemIndex = i;
				}
			}

			// A match stacks onto the existing entry and returns before the insert and the
			// achievement call, so only a first acquisition notifies AchievementsManager.
			if (list[i].Item == item && list[i].Variation == variation) {
				list[i].Quantity += quantity;
				return;
			}
		}

		var newItem = new InventoryItem();
		newItem.Item = item;
		newItem.Quantity = quantity;
		newItem.Variation = variation;

		if (newItemIndex != -1) {
			list.Insert(newItemIndex + 1, newItem);
		}
		else {
			list.Insert(0, newItem);
		}

		AchievementsManager.Instance.OnItemAcquired(newItem);
	}
	// Specific method, not too general design.
	public InventoryItem GetSmokeBombs() {
		foreach (InventoryItem invItem in CombatConsumables) {
			if (invItem.CombatConsumable.RetreatItem) {
				return invItem;
			}
		}
		return null;
	}

	/// <summary>
	/// The first matching test wins, so an item that passes several type checks lands in the
	/// earliest list; for example, CombatConsumable is tested before Consumable. Any other type
	/// gives null.
	/// </summary>
	private List<InventoryItem> GetListByItemType(BaseItem item) {
		List<InventoryItem> list;

		if (item is Equipment) {
			list = Equipment;
		}
		else if (item is KeyItem) {
			list = Keys;
		}
		else if (item is UniqueItem) {
			list = Uniques;
		}
		else if (item is CombatConsumable) {
			list = CombatConsumables;
		}
		else if (item is Egg) {
			list = Eggs;
		}
		else if (item is CraftMaterial) {
			list = CraftMaterials;
		}
		else if (item is Consumable) {
			list = Consumables;
		}
		else if (item is Catalyst) {
			list = Catalysts;
		}
		else {
			list = null;
		}

		return list;
	}

	/// <summary>
	/// Subtracts from the first entry that matches item and variation and drops the entry once its
	/// quantity reaches 0 or below, e.g. 2 held minus 3 removes it. An item that is not held
	/// changes nothing. Removing inside the foreach works only because the method returns right
	/// away.
	/// </summary>
	public void RemoveItem(BaseItem item, int quantity = 1, int variation = 0) {
		var list = GetListByItemType(item);

		foreach (var inv in list) {
			if (inv.Item == item && inv.Variation == variation) {
				inv.Quantity -= quantity;

				if (inv.Quantity <= 0) {
					list.Remove(inv);
				}

				return;
			}
		}
	}

	/// <summary>
	/// Matches on BaseName rather than on the item reference, so any egg with that base name
	/// counts.
	/// </summary>
	public bool HasEgg(string baseName) {
		for (int i = 0, n = Eggs.Count; i != n; ++i) {
			if (Eggs[i].Item.BaseName == baseName) {
				return true;
			}
		}
		return false;
	}

	public bool HasUniqueItem(EUniqueItemId uniqueID) {
		foreach (var unique in Uniques) {
			if (unique.Unique.ItemID == uniqueID) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The cast relies on Keys holding only KeyItem entries, which GetListByItemType ensures on
	/// both the AddItem and the LoadGame path.
	/// </summary>
	public InventoryItem GetKey(GameObject area) {
		foreach (var key in Keys) {
			if (((KeyItem) key.Item).Area == area) {
				return key;
			}
		}
		return null;
	}

	/// <summary>
	/// Flattens the lists into one save list in fixed category order, adding the same InventoryItem
	/// objects rather than copies.
	/// </summary>
	public void SaveGame(SaveGameData saveGameData) {
		saveGameData.Inventory.AddRange(CombatConsumables);
		saveGameData.Inventory.AddRange(Consumables);
		saveGameData.Inventory.AddRange(Equipment);
		saveGameData.Inventory.AddRange(Keys);
		saveGameData.Inventory.AddRange(Uniques);
		saveGameData.Inventory.AddRange(Eggs);
		saveGameData.Inventory.AddRange(CraftMaterials);
		saveGameData.Inventory.AddRange(Catalysts);
	}

	/// <summary>
	/// Routes each saved entry back by its item's type, appending to whatever the lists already
	/// hold and keeping the saved order. Entries with no item, or of a type no list accepts, are
	/// skipped, and no achievement is raised.
	/// </summary>
	public void LoadGame(SaveGameData saveGameData) {
		foreach (var item in saveGameData.Inventory) {
			if (item.Item == null) {
				continue;
			}
			var list = GetListByItemType(item.Item);
			if (list != null) {
				list.Add(item);
			}
		}
	}
}
