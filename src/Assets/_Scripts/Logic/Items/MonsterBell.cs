// Rings back the recently defeated monster encounters (ProgressManager keeps them from respawning).
public class MonsterBell : Consumable
{
	public override bool NeedsTarget
	{
		get
		{
			return false;
		}
	}

	public override void Use()
	{
		PopupController.Instance.ShowRequest(GetName(), string.Format(Utils.LOCA("Use {0}?", ELoca.UI), GameDefines.FormatTextAsInfo(GetName(), false)), ConfirmUse, CancelUse, false);
	}

	protected void ConfirmUse()
	{
		ProgressManager.Instance.ResetRecentlySolvedEncounters();
		PlayerController.Instance.Inventory.RemoveItem(this, 1, 0);
		UIController.Instance.IngameMenu.Inventory.QuitConsumableAction();
	}

	protected void CancelUse()
	{
		UIController.Instance.IngameMenu.Inventory.QuitConsumableAction();
	}
}
