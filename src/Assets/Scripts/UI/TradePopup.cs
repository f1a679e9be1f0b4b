/*
 * Quantity and price dialog for buying or selling one item at a trader. Open stores the item, the
 * mode and the maximum quantity, then opens the two-entry Confirm/Cancel MenuList that Start wired
 * up. While that list is selecting, Update blinks the arrows and lets Left and Right cycle the
 * quantity, and SetQuantity refreshes the count and total. Confirming adjusts the player's gold
 * and inventory; either choice then calls Close, which notifies the trade menu.
 */
using System.Collections.Generic;
using UnityEngine;

public class TradePopup : MonoBehaviour
	{
		protected BaseItem Item;

		protected int Quantity;

		protected bool Sell;

		public MenuList MenuList;

		public MenuListItem ConfirmItem;

		public tk2dTextMesh Header;

		public MenuListItem CancelItem;

		public tk2dTextMesh QuantityText;

		public tk2dTextMesh TotalPrice;

		public tk2dSprite Icon;

		public tk2dTextMesh ItemName;

		public List<tk2dSprite> Arrows;

		protected float dTimeAcc;

		protected int maxQuantity;

		private void Start()
		{
			base.gameObject.SetActive(false);
			this.MenuList.OnItemSelected = new MenuList.ItemSelectedFunction(this.OnItemSelected);
			this.MenuList.OnSelectionCancelled = new MenuList.SelectionCancelledFunction(this.OnSelectionCancelled);
			this.MenuList.AddMenuItem(this.ConfirmItem, -1);
			this.MenuList.AddMenuItem(this.CancelItem, -1);
		}

		private void Update()
		{
			if (!this.MenuList.IsSelecting)
			{
				return;
			}
			this.dTimeAcc += Time.deltaTime;
			foreach (tk2dSprite tk2dSprite in this.Arrows)
			{
				// Toggles every quarter second: (int)(dTimeAcc*4) changes every 0.25 s, and its
				// parity picks between a darker gray and Color.gray.
				tk2dSprite.color = ((((int)(this.dTimeAcc * 4f) % 2 != 0) ? new Color(0.35f, 0.35f, 0.35f) : Color.gray));
			}
			// With a maximum of one or less there is nothing to choose, and Open also hides the
			// arrows.
			if (this.maxQuantity <= 1)
			{
				return;
			}
			if (InputController.Instance.GetKeyDownContinuous(EInputType.Left))
			{
				this.Quantity--;
				// Wraps around: with a maximum of 5, Left at 1 gives 5 and Right at 5 gives 1.
				if (this.Quantity == 0)
				{
					this.Quantity = this.maxQuantity;
				}
				this.SetQuantity();
				SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate, 1f, 1f);
				return;
			}
			if (InputController.Instance.GetKeyDownContinuous(EInputType.Right))
			{
				this.Quantity++;
				if (this.Quantity > this.maxQuantity)
				{
					this.Quantity = 1;
				}
				this.SetQuantity();
				SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate, 1f, 1f);
			}
		}

		public void Open(BaseItem item, bool sell, int maxQuantity)
		{
			this.maxQuantity = maxQuantity;
			this.Item = item;
			this.Sell = sell;
			this.MenuList.Open(true, 0f);
			this.Quantity = 1;
			this.SetQuantity();
			this.ConfirmItem.Text.text = ((!sell) ? Utils.LOCA("Buy", ELoca.UI) : Utils.LOCA("Sell", ELoca.UI));
			this.Header.text = ((!sell) ? Utils.LOCA("Buy", ELoca.UI) : Utils.LOCA("Sell", ELoca.UI));
			foreach (tk2dSprite tk2dSprite in this.Arrows)
			{
				tk2dSprite.gameObject.SetActive(maxQuantity > 1);
			}
			this.Icon.SetSprite(item.GetIcon());
			this.ItemName.text = item.GetName();
		}

		public void Close()
		{
			this.MenuList.Close(true, false);
			UIController.Instance.TradeMenu.TradePopupClosed();
		}

		private void SetQuantity()
		{
			this.QuantityText.text = "x " + this.Quantity;
			this.TotalPrice.text = "= " + this.GetItemPrice() + GameDefines.FormatTextAsGold("G", true);
		}

		private int GetItemPrice()
		{
			// Buying costs the full price and selling pays 30%: price 10 and quantity 3 gives 30
			// when buying and round(9.0) = 9 when selling.
			return Mathf.RoundToInt(((!this.Sell) ? 1f : 0.3f) * (float)this.Item.Price * (float)this.Quantity);
		}

		private void OnItemSelected(MenuListItem menuItem)
		{
			if (menuItem == this.ConfirmItem)
			{
				if (this.Sell)
				{
					PlayerController.Instance.Gold += this.GetItemPrice();
					PlayerController.Instance.Inventory.RemoveItem(this.Item, this.Quantity, 0);
				}
				else
				{
					PlayerController.Instance.Gold -= this.GetItemPrice();
					PlayerController.Instance.Inventory.AddItem(this.Item, this.Quantity, 0);
					// A TradeInventory on the current trader hears of the purchase only when its
					// RequiredRank is at or below the player's keeper rank.
					foreach (TradeInventory tradeInventory in UIController.Instance.TradeMenu.CurrentTrader.GetComponents<TradeInventory>())
					{
						if (tradeInventory.RequiredRank <= PlayerController.Instance.Rank.GetKeeperRank())
						{
							tradeInventory.OnItemSold(this.Item.gameObject);
						}
					}
				}
				SFXController.Instance.PlaySFX(SFXController.Instance.SFXBuySell, 0.7f, 1f);
			}
			else
			{
				SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuCancel, 1f, 1f);
			}
			this.Close();
		}

		private void OnSelectionCancelled()
		{
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuCancel, 1f, 1f);
			this.Close();
		}
	}
