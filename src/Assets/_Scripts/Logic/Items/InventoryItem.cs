/*
 * One inventory slot: an item with a quantity and a variation. The typed properties return the
 * item cast to that subclass, or null when it is another kind.
 */
using System;
[Serializable]
public class InventoryItem : IMenuListDisplayable
{
	public BaseItem Item { get; set; }

	public int Quantity { get; set; }

	public int Variation { get; set; }

	public Equipment Equipment
	{
		get
		{
			return this.Item as Equipment;
		}
	}

	public UniqueItem Unique
	{
		get
		{
			return this.Item as UniqueItem;
		}
	}

	public Egg Egg
	{
		get
		{
			return this.Item as Egg;
		}
	}

	public CombatConsumable CombatConsumable
	{
		get
		{
			return this.Item as CombatConsumable;
		}
	}

	public Consumable Consumable
	{
		get
		{
			return this.Item as Consumable;
		}
	}

	public Food Food
	{
		get
		{
			return this.Item as Food;
		}
	}

	public Catalyst Catalyst
	{
		get
		{
			return this.Item as Catalyst;
		}
	}

	public string GetName()
	{
		return this.Item.GetName();
	}

	public string GetIcon()
	{
		// Only eggs with a non-zero variation get a suffix: 1 appends "_light" and any other
		// non-zero value "_dark".
		if (this.Variation != 0 && this.Item is Egg)
		{
			return this.Item.GetIcon() + ((this.Variation != 1) ? "_dark" : "_light");
		}
		return this.Item.GetIcon();
	}

	public string GetInfoText()
	{
		// Example: a quantity of 3 shows "x3".
		return "x" + this.Quantity;
	}

	public string GetIconInfo()
	{
		return string.Empty;
	}
}
