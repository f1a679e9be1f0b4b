/*
 * Adds Quantity of the item's BaseItem, with the egg shift passed as an int, to the inventory. It
 * then shows a receive popup and refreshes the minimap keys, and the node finishes only when that
 * popup closes.
 */
using System;
using UnityEngine;

[Serializable]
public class GrantItemsAction : ScriptAction
{
	public GameObject Item;
	public int Quantity = 1;
	public EShift EggShift;

	
	public override void StartNode(ScriptImpulse impulse)
	{
		var i = Item.GetComponent<BaseItem>();

		if (i!=null)
		{
			PlayerController.Instance.Inventory.AddItem(i, Quantity, (int)EggShift);
			PopupController.Instance.ShowReceiveItem(Item.GetComponent<BaseItem>(), Quantity, false, OnPopupClosed, (int)EggShift);

			UIController.Instance.Minimap.UpdateKeys();
		}		
	}

	protected void OnPopupClosed()
	{
		Finish();
	}
}
