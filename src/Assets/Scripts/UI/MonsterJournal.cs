using UnityEngine;

// Bestiary: every monster of GameController.MonsterJournalList that the player has met
public class MonsterJournal : MonoBehaviour
{
	public MenuList MenuList;
	public PagedMenuList PagedMenuList;
	public tk2dTextMesh MonsterName;
	public tk2dTextMesh Details;

	void Awake()
	{
		MenuList.OnItemHovered = OnItemHovered;
		MenuList.OnSelectionCancelled = Close;
	}

	void Start()
	{
		gameObject.SetActive(false);
	}

	public void Open()
	{
		Timer.EndTimers(gameObject);
		gameObject.SetActive(true);
		UIController.Instance.ShadeLayer.Show(gameObject);

		PagedMenuList.Clear();
		foreach (GameObject monsterPrefab in GameController.Instance.MonsterJournalList)
		{
			Monster monster = monsterPrefab.GetComponent<Monster>();
			if (ProgressManager.Instance.HasMonterEntry(monster.ID))
			{
				PagedMenuList.AddDisplayable(monster);
			}
		}
		PagedMenuList.Open();

		OnItemHovered(MenuList.CurrentSelected);
	}

	protected void OnItemHovered(MenuListItem item)
	{
		if (item == null || item.Displayable == null)
		{
			MonsterName.text = string.Empty;
			Details.text = string.Empty;
			return;
		}

		Monster monster = item.Displayable as Monster;
		MonsterData data = ProgressManager.Instance.GetMonsterData(monster.ID);

		MonsterName.text = monster.GetName();
		string details = data.Hatched ? Utils.LOCA("Hatched", ELoca.UI) : Utils.LOCA("Not hatched", ELoca.UI);
		foreach (BaseItem receivedItem in data.ReceivedItems)
		{
			details += "\n" + receivedItem.GetName();
		}
		Details.text = details;
	}

	protected void Close()
	{
		UIController.Instance.ShadeLayer.Hide(gameObject);
		MenuList.Close();
		Timer.StartTimer(gameObject, 0.1f, CloseFinished);

		IngameMenuController.Instance.BaseMenu.MenuList.SetLocked(false);
	}

	protected void CloseFinished()
	{
		gameObject.SetActive(false);
	}
}
