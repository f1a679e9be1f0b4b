using UnityEngine;

// What to do with the monster picked in the ingame menu's summary
public class MonsterMenu : MonoBehaviour
{
	public MenuList MenuList;
	public MonsterMenuItem Monster;
	public MenuListItem MenuItemEquipment;
	public MenuListItem MenuItemSkills;
	public MenuListItem MenuItemStatus;
	public MenuListItem MenuItemFood;
	public MenuListItem MenuItemItems;

	void Start()
	{
		MenuList.AddMenuItem(MenuItemEquipment);
		MenuList.AddMenuItem(MenuItemSkills);
		MenuList.AddMenuItem(MenuItemStatus);
		MenuList.AddMenuItem(MenuItemFood);
		MenuList.AddMenuItem(MenuItemItems);

		MenuList.OnItemSelected = OnItemSelected;
		MenuList.OnSelectionCancelled = Close;

		gameObject.SetActive(false);
	}

	public void Open(MenuListItem selectedSummary)
	{
		Timer.EndTimers(gameObject);
		gameObject.SetActive(true);
		Monster.SetMonster(selectedSummary.GetComponent<MonsterMenuItem>().GetMonster());
		MenuList.Open();
	}

	protected void OnItemSelected(MenuListItem item)
	{
		Monster monster = Monster.GetMonster();
		MenuList.SetLocked(true);

		if (item == MenuItemEquipment)
		{
			IngameMenuController.Instance.Equipment.Open(monster);
		}
		else if (item == MenuItemSkills)
		{
			IngameMenuController.Instance.Skills.Open(monster);
		}
		else if (item == MenuItemStatus)
		{
			IngameMenuController.Instance.StatusMenu.Open(monster);
		}
		else if (item == MenuItemFood)
		{
			IngameMenuController.Instance.Inventory.Open(InventoryMenu.EOpenType.SelectFood);
		}
		else if (item == MenuItemItems)
		{
			IngameMenuController.Instance.Inventory.Open(InventoryMenu.EOpenType.SelectConsumable);
		}
	}

	protected void Close()
	{
		MenuList.Close();
		Timer.StartTimer(gameObject, 0.1f, CloseFinished);

		IngameMenuController.Instance.Summary.MenuList.SetLocked(false);
	}

	protected void CloseFinished()
	{
		gameObject.SetActive(false);
	}
}
