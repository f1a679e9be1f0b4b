using System.Collections.Generic;
using UnityEngine;

// One of a trader's stocks; the trader offers it from RequiredRank on.
public class TradeInventory : MonoBehaviour
{
	public EKeeperRank RequiredRank;
	public List<GameObject> TradeItems;
	// each item can be bought once; a progress bool remembers it, so it stays sold in the save game
	public bool LimitedQuantity;

	public List<GameObject> GetTradeItems()
	{
		if (!LimitedQuantity)
		{
			return TradeItems;
		}

		List<GameObject> items = new List<GameObject>();
		foreach (GameObject item in TradeItems)
		{
			if (!ProgressManager.Instance.GetBool(GetSoldBoolName(item)))
			{
				items.Add(item);
			}
		}
		return items;
	}

	public void OnItemSold(GameObject item)
	{
		if (LimitedQuantity && TradeItems.Contains(item))
		{
			ProgressManager.Instance.SetBool(GetSoldBoolName(item));
		}
	}

	protected string GetSoldBoolName(GameObject item)
	{
		return GameController.Instance.CurrentSceneName + name + "Sold" + item.name;
	}
}
