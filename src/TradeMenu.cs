/*
 * Lets the player buy from or sell to a trader through a paged item list, with a tooltip and a
 * quantity popup. In buy mode the list shows the trader's items for the player's rank, and items
 * the player cannot afford are disabled. In sell mode it shows the player's inventory at 30% of
 * each item's price. After a trade, TradePopupClosed rebuilds the list and gold display. Close
 * restarts the trader's trade script node with the current mode preselected.
 */
using System.Collections.Generic;
using UnityEngine;

public class TradeMenu : MonoBehaviour 
{
	public MenuList MenuList;
	public PagedMenuList PagedMenuList;
	public TradePopup TradePopup;
	public ItemTooltip ItemTooltip;
	
	public tk2dTiledSprite Header;
	public tk2dTextMesh Title;
	public tk2dTextMesh Gold;
	public tk2dSlicedSprite Background;
	
	public GameObject CurrentTrader { get; protected set; }
	
	protected bool sell;
	
	void Awake()
	{
		TradePopup.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Subscribes the callbacks and then deactivates the menu until Open.
	/// </summary>
	void Start()
	{
		gameObject.SetActive(false);
		
		MenuList.OnItemHovered += OnItemHovered;
		MenuList.OnItemSelected += OnItemSelected;
		MenuList.OnSelectionCancelled += OnSelectionCancelled;
		PagedMenuList.OnShowDisplayable += OnShowDisplayable;
		PagedMenuList.OnShowPage += OnOpenPage;
	}
	
	/// <summary>
	/// Sets sell mode before filling the list, because UpdateMenuList and the display callbacks
	/// branch on it. Opening starts a cinematic state, which Close ends.
	/// </summary>
	public void Open(GameObject trader, bool sell)
	{
		this.sell = sell;
		CurrentTrader = trader;
		Title.text = sell ? Utils.LOCA("Sell", ELoca.UI) : Utils.LOCA("Buy", ELoca.UI);
		
		UpdateMenuList();
		UpdateGold();
		
		PagedMenuList.Open(true, false);
		
		gameObject.SetActive(true);
		GameStateManager.Instance.StartCinematic(this, false);
	}
	
	private void UpdateMenuList()
	{
		PagedMenuList.Clear();
		
		if (sell)
		{
			FillSellItems(PlayerController.Instance.Inventory.Equipment);
			FillSellItems(PlayerController.Instance.Inventory.Consumables);
			FillSellItems(PlayerController.Instance.Inventory.CombatConsumables);
			FillSellItems(PlayerController.Instance.Inventory.CraftMaterials);
			FillSellItems(PlayerController.Instance.Inventory.Catalysts);
		}
		else
		{
			// Walks the trader's inventories from last to first and skips any whose required rank
			// is above the player's keeper rank.
			var tradeInventory = CurrentTrader.GetComponents<TradeInventory>();
			for (int i = tradeInventory.Length - 1; i >= 0; i--)
			{
				if (tradeInventory[i].RequiredRank <= PlayerController.Instance.Rank.GetKeeperRank())
				{
					foreach (var item in tradeInventory[i].GetTradeItems())
					{
						BaseItem itemInstance = item.GetComponent<BaseItem>();
						PagedMenuList.AddDisplayable(itemInstance);
					}
				}
			}
		}
	}
	
	private void OnShowDisplayable(IMenuListDisplayable displayable, MenuListItem menuItem)
	{
		if (sell)
		{
			InventoryItem inventoryItem = (InventoryItem)displayable;
			// The sale price is 30% of the item price, rounded; an item priced 40 shows "x3 -
			// 12G".
			menuItem.InfoText.text = "x" + inventoryItem.Quantity + " - " + Mathf.RoundToInt(inventoryItem.Item.Price * 0.3f) + GameDefines.FormatTextAsGold("G");
			menuItem.SetDisabled(false);
		}
		else
		{
			BaseItem item = (BaseItem)displayable;
			menuItem.SetDisabled(item.Price > PlayerController.Instance.Gold);
		}
	}
	
	/// <summary>
	/// Widens the background to the list width plus 10, and the header to 6 less than the
	/// background.
	/// </summary>
	private void OnOpenPage()
	{
		Background.dimensions = new Vector2(MenuList.TotalSize.x + 10, Background.dimensions.y);
		Header.dimensions = new Vector2(Background.dimensions.x - 6, Header.dimensions.y);
	}
	
	private void FillSellItems(List<InventoryItem> itemList)
	{
		foreach (var item in itemList)
		{
			PagedMenuList.AddDisplayable(item);
		}
	}
	
	public void Close()
    {
		MenuList.Close();
		GameStateManager.Instance.EndCinematic(this);
		ItemTooltip.Close();

		// Restarts the trader's trade node with index 1 for sell or 0 for buy, returning the
		// player to the trade choice.
		TradeAction action = CurrentTrader.GetComponent<ScriptOwner>().GetNode<TradeAction>();
		if (action != null)
		{
		    action.PreselectIndex = sell ? 1 : 0;
		    action.StartNode();
		}
	}
	
	/// <summary>
	/// Unlocks the list locked in OnItemSelected, then rebuilds it, since quantities and gold may
	/// have changed. If the list is now empty the tooltip is closed; otherwise it is refreshed for
	/// the current selection.
	/// </summary>
	public void TradePopupClosed()
    {
		MenuList.SetLocked(false);

		UpdateMenuList();
		MenuList.UpdateItemPositions();
		PagedMenuList.ValidateCurrentSelected();
		UpdateGold();
		
		if (MenuList.DisplayableItemCount > 0)
		{
		    OnItemHovered(MenuList.CurrentSelected);
		}
		else
		{
		    ItemTooltip.Close();
		}
	}
	
	protected void OnItemSelected(MenuListItem menuItem)
    {
		MenuList.SetLocked(true);
		if (sell)
		{
			InventoryItem displayable = (InventoryItem)menuItem.Displayable;
			TradePopup.Open(displayable.Item, sell, displayable.Quantity);
		}
		else
		{
			var item = (BaseItem)menuItem.Displayable;
			// An item found in any of the trader's limited-quantity inventories can be bought only
			// once at a time. Otherwise the limit is the gold divided by the price, capped at 99;
			// 250 gold at price 30 gives 8.
			bool limited = false;
			foreach (var inventory in CurrentTrader.GetComponents<TradeInventory>())
			{
				foreach (var i in inventory.TradeItems)
				{
					if (i == item.gameObject && inventory.LimitedQuantity)
					{
						limited = true;
						break;
					}
				}
			}
			TradePopup.Open((BaseItem)menuItem.Displayable, sell, Mathf.Min(99, limited ? 1 : PlayerController.Instance.Gold / item.Price));
		}
	}
	
	protected void OnItemHovered(MenuListItem menuItem)
    {
		// Buy entries hold a BaseItem and sell entries an InventoryItem wrapping one, so both are
		// resolved to the item itself.
		BaseItem item = menuItem.Displayable as BaseItem;
		if (item == null)
			item = ((InventoryItem)menuItem.Displayable).Item;
		ItemTooltip.Open(item);
	}
	
	protected void OnSelectionCancelled()
    {
		Close();
	}
	
	protected void UpdateGold()
    {
		Gold.text = PlayerController.Instance.Gold + GameDefines.FormatTextAsGold("G");
	}
}
