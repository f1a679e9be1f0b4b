public class UniqueItem : BaseItem
{
	public EUniqueItemId ItemID;

	public string Icon;

	public string Description;

	public override string GetIcon()
	{
		return Icon;
	}

	public override string GetItemType()
	{
		return Utils.LOCA("Unique Item", ELoca.UI);
	}

	public override string GetTooltip(int variation)
	{
		return Utils.LocalizeString(Description, true);
	}
}
