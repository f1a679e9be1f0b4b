using UnityEngine;
/// <summary>
/// Key item whose tooltip names its area, read from the Area object's MapArea component.
/// </summary>
public class KeyItem : BaseItem
{
	public override string GetIcon()
	{
		return "icon_key";
	}

	public override string GetItemType()
	{
		return Utils.LOCA("Key", ELoca.UI);
	}

	public override string GetTooltip(int variation)
	{
		return string.Format(Utils.LOCA("Opens a door in the {0} area", ELoca.ItemDescription), this.Area.GetComponent<MapArea>().GetName());
	}

	public GameObject Area;
}
