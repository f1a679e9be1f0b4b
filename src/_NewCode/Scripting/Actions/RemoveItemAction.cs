/*
 * Removes Quantity of the item's BaseItem, with the given egg shift, from the inventory and
 * refreshes the minimap keys. The node finishes whether or not a BaseItem was found.
 */
using System;
using UnityEngine;

[Serializable]
public class RemoveItemAction : ScriptAction
{
	public GameObject Item;
	public int Quantity = 1;
	public EShift EggShift;

	public override void StartNode(ScriptImpulse impulse)
	{
		var i = Item.GetComponent<BaseItem>();
		
		if (i != null)
		{
			PlayerController.Instance.Inventory.RemoveItem(i, Quantity, (int)EggShift);
			UIController.Instance.Minimap.UpdateKeys();
		}

		Finish();
	}
}
