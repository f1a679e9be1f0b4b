/*
 * Shows a paged online leaderboard for one season. Open checks that online features are available,
 * ViewPage requests one page and shows a loading sign, and OnGetEntries fills the menu when the
 * answer arrives. Update closes the screen with a connection error if no answer comes within six
 * seconds. bIsFetchingLeaderboard links these steps: each request sets it, and the first answer,
 * Close or the timeout clears it. Answers that find it clear are dropped. Page changes wrap around
 * and are blocked while a page is loading.
 */
using System.Collections.Generic;
using UnityEngine;

public class Leaderboard : MonoBehaviour
{
	private const float kFetchLeaderboardTimeOutInSeconds = 6f;

	public MenuList Menu;
	public tk2dTextMesh PageText;
	public GameObject LoadingSign;
	public GameObject NoEntriesSign;
	public UIOpeningAnim OpeningAnim;
	public LeaderboardTooltip Tooltip;

	public int EntriesPerPage = 20;

	public bool IsOpen { get; protected set; }
	public int Season { get; protected set; }

	private int currentPage;
	private int totalPages;

	private float timeFetchingLeaderboard;
	private bool bIsFetchingLeaderboard;

	public delegate void OnLeaderboardEntrySelected(LeaderboardEntry entry);
	private OnLeaderboardEntrySelected onLeaderboardEntrySelected;

	private void Awake()
	{
		Menu.OnItemHovered = OnItemHovered;
		Menu.OnSelectionCancelled = Close;
		Menu.OnItemSelected = OnMenuItemSelected;
		Menu.OnReachedBounds = OnReachedBounds;
	}

	private void Start()
	{
		Menu.SelectionView.UseRecursiveColorTween = false;

		gameObject.SetActive(false);
	}

	/// <summary>
	/// An optional delegate makes the screen a picker: selecting a row closes the screen and passes
	/// that entry on. Without a delegate, selecting a row only closes the screen.
	/// </summary>
	public void Open(int season, OnLeaderboardEntrySelected onSelectedDelegate = null)
	{
		onLeaderboardEntrySelected = onSelectedDelegate;
		if (AbstractPlatform.Instance.AreOnlineFeaturesAvailable())
		{
			Menu.Clear();
			// Starts with one page, so the pager has a value while the first page loads.
			totalPages = 1;
			UpdatePager();

			Season = season;

			OpeningAnim.Open(true);
			IsOpen = true;

			ViewPage(0);
			GameStateManager.Instance.StartCinematic(this, false);
		}
		else
		{
			DisplayNoConnectionDialogue();
		}
	}


	private void Close()
	{
		// Only without a picker delegate does Close set a progress flag, chosen by whether the
		// shown season is the current one.
		if(onLeaderboardEntrySelected == null)
		{
			if (Season == GameController.CurrentSeason)
			{
				ProgressManager.Instance.SetBool("ShowLeaderboardOptions", true);
			}
			else
			{
				ProgressManager.Instance.SetBool("ShowSeasonOptions", true);
			}
		}

		// Clearing the flag makes OnGetEntries ignore any late answer.
		bIsFetchingLeaderboard = false;

		OpeningAnim.Close(false);
		Menu.Close(true, false);
		IsOpen = false;
		GameStateManager.Instance.EndCinematic(this);
		Tooltip.Close();
	}

	private void OnMenuItemSelected(MenuListItem menuItem)
	{
		// Close runs before the delegate, and the delegate is still set during Close, so picker
		// mode skips the progress flags.
		Close();
		if (onLeaderboardEntrySelected != null)
		{
			onLeaderboardEntrySelected(menuItem.GetComponent<LeaderboardEntryView>().Entry);
		}
	}

	/// <summary>
	/// Hides the previous rows while loading, and restarts the timeout count for each request.
	/// </summary>
	private void ViewPage(int page)
	{
		currentPage = page;
		AbstractPlatform.Instance.GetLeaderboardEntries(Season, page, EntriesPerPage, OnGetEntries);
		bIsFetchingLeaderboard = true;
		timeFetchingLeaderboard = 0f;
		LoadingSign.SetActive(true);
		NoEntriesSign.SetActive(false);
		Menu.Close(true, false);
	}

	private void OnGetEntries(List<LeaderboardEntry> entries)
	{
		// Drops answers that arrive after Close or the timeout. The first answer clears the flag,
		// so a second answer to the same request is also ignored.
		if(!bIsFetchingLeaderboard)
		{
			return;
		}
		bIsFetchingLeaderboard = false;

		// An answer that arrives after the screen closed is consumed but not shown.
		if(!IsOpen)
		{
			return;
		}

		if(!AbstractPlatform.Instance.AreOnlineFeaturesAvailable())
		{
			Close();
			DisplayNoConnectionDialogue();
			return;
		}

		LoadingSign.SetActive(false);

		// An empty answer shows the no-entries sign and leaves one page, and the menu stays
		// closed.
		if (entries.Count == 0)
		{
			NoEntriesSign.SetActive(true);
			totalPages = 1;
			UpdatePager();
			return;
		}

		Menu.Clear();

		foreach (LeaderboardEntry entry in entries)
		{
			MenuListItem menuItem = Menu.AddTextItem(entry.Name);
			// Only season 1 is treated as the first season, which changes how the row shows the
			// rating.
			menuItem.GetComponent<LeaderboardEntryView>().SetEntry(entry, Season == 1);
		}
		// Rounds up using integer division. 45 entries at 20 per page gives 1 + 44/20 = 3 pages,
		// and 0 entries gives 1 + (-1)/20 = 1.
		totalPages = 1 + (AbstractPlatform.Instance.GetLeaderboardEntriesCount(Season) - 1) / EntriesPerPage;

		UpdatePager();

		Menu.Open(true, 0f);
	}

	private void UpdatePager()
	{
		PageText.text = (currentPage + 1) + "/" + totalPages;
	}

	private void Update()
	{
		if (IsOpen)
		{
			if (InputController.Instance.GetKeyDown(EInputType.Cancel))
			{
				Close();
			}

			if (!LoadingSign.activeSelf)
			{
				if (InputController.Instance.GetKeyDown(EInputType.LeftMonster) || InputController.Instance.GetKeyDown(EInputType.Left))
				{
					TryChangePage(true);
				}
				else if (InputController.Instance.GetKeyDown(EInputType.RightMonster) || InputController.Instance.GetKeyDown(EInputType.Right))
				{
					TryChangePage(false);
				}
			}

			// A request unanswered for 6 seconds closes the screen and reports that online
			// features are unavailable.
			if(bIsFetchingLeaderboard)
			{
				timeFetchingLeaderboard += Time.deltaTime;
				if(timeFetchingLeaderboard >= kFetchLeaderboardTimeOutInSeconds)
				{
					Close();
					DisplayNoConnectionDialogue();
				}
			}
		}
	}

	public void TryChangePage(bool bSwitchingLeft)
	{
		if (IsOpen && !LoadingSign.activeSelf)
		{
			// Wraps at both ends. With a single page the new page equals the current page, so
			// nothing is fetched.
			int newPage = currentPage + (bSwitchingLeft ? -1 : 1);
			if (newPage < 0)
			{
				newPage = totalPages - 1;
			}
			if (newPage >= totalPages)
			{
				newPage = 0;
			}

			if (newPage != currentPage)
			{
				ViewPage(newPage);
			}
		}
	}

	private void OnReachedBounds(int direction)
	{
		// A negative bound direction means the left edge was reached.
		TryChangePage(direction < 0);
	}

	private void OnItemHovered(MenuListItem menuItem)
	{
		Tooltip.Open(menuItem.GetComponent<LeaderboardEntryView>().Entry);
	}

	private void DisplayNoConnectionDialogue()
	{
		PopupController.Instance.ShowMessage(Utils.LOCA("Error", ELoca.UI), Utils.LOCA("Online features unavaible", ELoca.UI));
	}
}
