using System.Collections.Generic;
using UnityEngine;

// Opens like a CraftBox, but its contents are fixed: every item in Items.
public class LootBox : Consumable
{
	public List<GameObject> Items;

	public AudioClip SFXGetReward;

	public override bool NeedsTarget
	{
		get
		{
			return false;
		}
	}

	public override void Use()
	{
		PopupController.Instance.ShowRequest(GetName(), string.Format(Utils.LOCA("Open {0}?", ELoca.UI), GameDefines.FormatTextAsInfo(GetName(), false)), ConfirmOpen, CancelOpen, false);
	}

	protected void ConfirmOpen()
	{
		Timer.StartTimer(PlayerController.Instance.Inventory.gameObject, 0.1f, GrantReward, false);
	}

	protected void GrantReward()
	{
		List<InventoryItem> rewards = new List<InventoryItem>();
		foreach (GameObject item in Items)
		{
			CombatController.Instance.AddRewardItem(rewards, item.GetComponent<BaseItem>(), 1, 0);
		}

		SFXController.Instance.PlaySFX(SFXGetReward, 0.5f, 1f);
		UIController.Instance.PopupController.ShowRewards(rewards, new List<InventoryItem>(), 0, ConfirmReceiveItem, false, false);
		PlayerController.Instance.Inventory.RemoveItem(this, 1, 0);
	}

	protected void ConfirmReceiveItem()
	{
		UIController.Instance.IngameMenu.Inventory.QuitConsumableAction();
	}

	protected void CancelOpen()
	{
		UIController.Instance.IngameMenu.Inventory.QuitConsumableAction();
	}
}
