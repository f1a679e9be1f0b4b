/*
 * Shows an inventory item in a menu row as icon, name and "*quantity". A null item hides the icon
 * and name, and target positions use the parent's x coordinate.
 */
using UnityEngine;

public class InventoryMenuItem : MenuListItem
{
	public InventoryItem Item { get; protected set; }

	public void SetItem(InventoryItem item)
	{
		Item = item;

		if (item != null)
		{
			icon.SetSprite(item.Item.GetIcon());
			text.text = item.Item.GetName();
			infoText.text = "*" + item.Quantity;
		}

		text.gameObject.SetActive(item != null);
		icon.gameObject.SetActive(item != null);
	}

	public override Vector3 GetTargetPosition()
	{
		Vector3 originalPos = transform.position;
		originalPos.x = transform.parent.transform.position.x;

		return originalPos;
	}
}
