using System;
using UnityEngine;

[Serializable]
public class ItemQuantity
{
	public GameObject Item;

	public int Quantity;
}
