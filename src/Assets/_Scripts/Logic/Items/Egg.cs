/*
 * An inventory item tied to a monster prefab. Its name and tooltip take the name from that
 * prefab's Monster component. The tooltip variation picks the wording: 1 is light-shifted, 2 is
 * dark-shifted, and any other value is the plain form.
 */
using UnityEngine;
public class Egg : BaseItem
{
	public override string GetIcon()
	{
		return "icon_egg";
	}

	public override string GetName()
	{
		return string.Format(Utils.LOCA("{0} Egg", ELoca.UI), this.Monster.GetComponent<Monster>().GetName());
	}

	public override string GetItemType()
	{
		return Utils.LOCA("Egg", ELoca.UI);
	}

	public override string GetTooltip(int variation)
	{
        if (variation == 1)
        {
            return string.Format(Utils.LOCA("Consumed to hatch a light-shifted {0}", ELoca.ItemDescription), this.Monster.GetComponent<Monster>().GetName());
        }
        if (variation == 2)
        {
            return string.Format(Utils.LOCA("Consumed to hatch a dark-shifted {0}", ELoca.ItemDescription), this.Monster.GetComponent<Monster>().GetName());
        }
        return string.Format(Utils.LOCA("Consumed to hatch a {0}", ELoca.ItemDescription), this.Monster.GetComponent<Monster>().GetName());
	}

	public override bool CanUseInInventory()
	{
		return true;
	}

	public override string BaseName
	{
		get
		{
			// Returns the Unity object name, not a localized name.
			return base.name;
		}
	}

	/// <summary>
	/// Must carry a Monster component, because GetName and GetTooltip call
	/// GetComponent&lt;Monster&gt;() on it without a null check.
	/// </summary>
	public GameObject Monster;
}
