/*
 * Compares the inventory quantity of the given item, counted for the chosen egg shift cast to int,
 * against CompareValue.
 */
using UnityEngine;
using System;

[Serializable]
public class ItemCondition : ArithmeticCondition {
	
	public GameObject Item;
	public EShift EggShift;
	
	protected override bool EvaluateCondition()
	{
		return EvaluateOperation(PlayerController.Instance.Inventory.GetItemQuantity(Item.GetComponent<BaseItem>(), (int)EggShift));
	}
}
