/*
 * A paged list of saved monster teams, used for both saving and loading. In save mode, row 0 of
 * page 0 is a "New Team" entry, which shifts every team index by one; TotalPages,
 * CurrentTeamIndex, UpdateEntries and OnItemHovered all apply that offset. Select and delete
 * actions go through popups or the name menu, with Menu locked until they are confirmed or
 * cancelled. Pages change on list bounds or the LeftMonster/RightMonster keys, and Interact
 * deletes the selected team.
 */
using UnityEngine;

public class MonsterTeamMenu : MonoBehaviour
{
	/* Public Components */
	public MenuList Menu;
	public MonsterTeamTooltip Tooltip;
	public tk2dTextMesh Title;
	public tk2dTextMesh PageText;

	public bool IsOpen { get; protected set; }

	public int TotalPages
	{
		get
		{
			// Counts rows including the New Team entry, using integer division. For example, with
			// 5 teams and 5 rows per page, saving gives 5/5+1 = 2 pages and loading gives 4/5+1 =
			// 1 page. With zero teams while loading, -1/5 truncates to 0, which still gives 1
			// page.
			return (MonsterTeamManager.Instance.MonsterTeams.Count - (isSaving ? 0 : 1)) / Menu.MaxItemsPerList+1;
		}
	}

	public int CurrentTeamIndex
	{
		get 
		{
			// For example, page 1, row 2, 5 rows per page and saving gives 5+2-1 = 6. In save
			// mode, page 0 row 0 gives -1, which is the New Team entry.
			return currentPage * Menu.MaxItemsPerList + Menu.CurrentIndex - (isSaving ? 1 : 0);
		}                           
	}

	/* Protected Members */
	protected bool isSaving = false;
	protected int currentPage = 0;

	private void Awake()
	{
		Menu.OnItemSelected = OnItemSelected;
		Menu.OnItemHovered = OnItemHovered;
		Menu.OnSelectionCancelled = OnSelectionCancelled;
		Menu.OnReachedBounds = OnReachedBounds;
	}

	private void Start()
	{
		gameObject.SetActive(false);
		Menu.SelectionView.UseRecursiveColorTween = false;
	}

	public void Open(bool isSaving)
	{
		IsOpen = true;

		this.isSaving = isSaving;
		currentPage = 0;
		Title.text = isSaving ? Utils.LOCA("Save Team", ELoca.UI) : Utils.LOCA("Load Team", ELoca.UI);

		UpdateEntries();

		Menu.Open();
	}

	private void Close()
	{
		IsOpen = false;

		Menu.Close();
		// Closing releases the summary list, so it can take input again.
		IngameMenuController.Instance.Summary.MenuList.SetLocked(false);

		Tooltip.gameObject.SetActive(false);
	}

	private void ConfirmOverrideTeam()
	{
		int index = CurrentTeamIndex;
		// Overwrites the team in place and keeps its existing name.
		MonsterTeamManager.Instance.SaveTeam(index, MonsterTeamManager.Instance.MonsterTeams[index].Name);

		IngameMenuController.Instance.Summary.SetTeamMenuVisible(true);

		Close();
	}

	private void ConfirmLoadTeam()
	{
		int index = CurrentTeamIndex;
		MonsterTeamManager.Instance.LoadTeam(index);

		Close();
		IngameMenuController.Instance.Summary.UpdateSummaries();
	}

	private void CancelTeamPopup()
	{
		Menu.SetLocked(false);
	}

	private void OnNameCompleted(string name)
	{
		//Enter name, save team
		if (name != string.Empty)
		{
			// Index -1 is passed when a new team is saved.
			MonsterTeamManager.Instance.SaveTeam(-1, name);
			IngameMenuController.Instance.Summary.SetTeamMenuVisible(true);
		}

		Close();
	}

	private void OnNameCancelled()
	{
		Menu.SetLocked(false);
	}
	
	/*
	 * -- PRIVATE --
	 */
	private void UpdateEntries()
	{
		Menu.Clear();

		int offset = 0;
		if(currentPage == 0 && isSaving)
		{
			MonsterTeamMenuItem saveItem = Menu.AddTextItem("- " + Utils.LOCA("New Team", ELoca.UI) + " -").GetComponent<MonsterTeamMenuItem>();
			saveItem.SetTeam(null);
			offset++;
		}

		// The loop starts at offset, so the New Team row counts toward MaxItemsPerList. Rows past
		// the last team are not added, so the last page can be shorter.
		for(int i = offset; i < Menu.MaxItemsPerList; i++)
		{
			int teamIndex = currentPage * Menu.MaxItemsPerList + i;

			if(isSaving)
			{
				teamIndex--;
			}

			if(teamIndex < PlayerController.Instance.MonsterTeams.MonsterTeams.Count)
			{
				MonsterTeam monsterTeam = PlayerController.Instance.MonsterTeams.MonsterTeams[teamIndex];

				MonsterTeamMenuItem menuItem = Menu.AddTextItem(monsterTeam.Name).GetComponent<MonsterTeamMenuItem>();
				menuItem.SetTeam(monsterTeam);
			}
		}

		UpdatePager();
	}

	private void UpdatePager()
	{
		PageText.gameObject.SetActive(TotalPages > 1);
		PageText.text = (currentPage + 1) + "/" + TotalPages;
	}

	private void OnItemSelected(MenuListItem menuItem)
	{
		if(isSaving)
		{
			// Only the New Team row opens the name menu; every other save row overwrites a team.
			if(currentPage == 0 && Menu.CurrentIndex == 0)
			{
				UIController.Instance.NameMenu.Open(Utils.LOCA("Name Team", ELoca.UI), string.Empty, OnNameCompleted, OnNameCancelled);
			}
			else
			{
				PopupController.Instance.ShowRequest(Utils.LOCA("Update Team?", ELoca.UI), Utils.LOCA("Update existing Team?", ELoca.UI), ConfirmOverrideTeam, CancelTeamPopup);
			}
		}
		else
		{
			PopupController.Instance.ShowRequest(Utils.LOCA("Load Team?", ELoca.UI), Utils.LOCA("Load Team? (Will replace current active six monsters)", ELoca.UI), ConfirmLoadTeam, CancelTeamPopup);
		}

		// The lock is set after the popup or name menu opens. CancelTeamPopup and OnNameCancelled
		// release it.
		Menu.SetLocked(true);
	}

	private void OnItemHovered(MenuListItem menuItem)
	{
		int teamIndex = currentPage * Menu.MaxItemsPerList + Menu.CurrentIndex;

		if (isSaving)
		{
			teamIndex--;
		}

		// A negative index only happens on the New Team row, which has no team to preview.
		if(teamIndex >= 0)
		{
			Tooltip.Open(PlayerController.Instance.MonsterTeams.MonsterTeams[teamIndex]);
		}
		else
		{
			Tooltip.Close();
		}
	}

	private void OnSelectionCancelled()
	{
		Close();
	}

	private void OnReachedBounds(int direction)
	{
		// Reaching the start of the list goes back a page, and any other direction goes forward.
		TryChangePage(direction < 0);
	}

	private void Update()
	{
		if(IsOpen && !Menu.IsLocked)
		{
			if(InputController.Instance.GetKeyDown(EInputType.LeftMonster))
			{
				TryChangePage(true);
			}
			else if(InputController.Instance.GetKeyDown(EInputType.RightMonster))
			{
				TryChangePage(false);
			}
			else if(InputController.Instance.GetKeyDown(EInputType.Interact))
			{
				DeleteTeam();
			}
		}
	}

	public void TryChangePage(bool bSwitchingLeft)
	{
		if(IsOpen && !Menu.IsLocked)
		{
			// Pages wrap around. For example, with 3 pages, going left from page 0 gives -1, which
			// becomes page 2.
			currentPage += bSwitchingLeft ? -1 : 1;
			
			if (currentPage < 0)
			{
				currentPage = TotalPages-1;
			}
			
			if (currentPage >= TotalPages)
			{
				currentPage = 0;
			}
			
			UpdateEntries();
		}
	}
	
	public void DeleteTeam()
	{
		if (IsOpen && !Menu.IsLocked)
		{
			// Every row can be deleted except the New Team row in save mode.
			if(!isSaving || currentPage > 0 || Menu.CurrentIndex > 0)
			{
				Menu.SetLocked(true);
                PopupController.Instance.ShowRequest(Utils.LOCA("Delete Team?", ELoca.UI), Utils.LOCA("Delete this team configuration?", ELoca.UI), ConfirmDeleteTeam, CancelTeamPopup);
			}
		}
	}

	private void ConfirmDeleteTeam()
	{
		MonsterTeamManager.Instance.DeleteTeam(CurrentTeamIndex);
		Menu.SetLocked(false);
		
		UpdateEntries();
		// Called after rebuilding, because the page may now have fewer rows than the old selection
		// index.
		Menu.ValidateCurrentSelected();
	}
}
