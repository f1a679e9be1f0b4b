/*
 * Runs the online arena screen opened by an NPC: it checks that online features are available,
 * checks that the player isn't on the ban list, then loads the rating, and only a loaded rating
 * can enable the matchmaking button. While the rating loads, Update counts toward a six-second
 * timeout that closes the menu with a connection error. Starting matchmaking first validates the
 * team and its equipment, then locks the main list, opens a popup list with a queue timer and sets
 * IsInQueue. The public methods MatchStart, FoundOpponent, CancelMatchmaking and ShowError let
 * outside code move the screen through the queue. Close clears the fetch flag so late rating
 * callbacks do nothing.
 */
using System;
using System.Linq;
using UnityEngine;

public class OnlineArenaMenu : MonoBehaviour
{
	private const float kFetchRatingTimeOutInSeconds = 6f;

	public MenuList MenuList;

	public MenuListItem StartMatchmakingButton;

	public MenuListItem CancelButton;

	public tk2dTextMesh QueueTimer;

	public MenuList PopupMenuList;

	public MenuListItem PopupCancelButton;

	public tk2dTextMesh RatingString;

	public tk2dTextMesh WinsString;

	public tk2dTextMesh LossesString;

	public RatingView RatingView;

	public bool IsOpen { get; protected set; }
	public bool IsInQueue { get; protected set; }

	protected float queueTime;
	protected bool foundOpponent;
	protected Vector3 OriginalRatingTextPos;

	private bool bIsFetchingRating;
	private float timeFetchingRating;

	public OnlineArenaNPC NPC { get; protected set; }

	private void Awake()
	{
		PopupMenuList.gameObject.SetActive(true);
		OriginalRatingTextPos = RatingString.transform.localPosition;
	}

	private void Start()
	{
		gameObject.SetActive(false);
		PopupMenuList.gameObject.SetActive(false);
		this.MenuList.OnItemSelected += this.OnItemSelected;
		// Backing out of the main list closes the whole menu.
		this.MenuList.OnSelectionCancelled += this.Close;
		this.MenuList.AddMenuItem(this.StartMatchmakingButton, -1);
		this.MenuList.AddMenuItem(this.CancelButton, -1);
		this.PopupMenuList.OnItemSelected += this.OnPopupItemSelected;
		this.PopupMenuList.OnSelectionCancelled += this.OnPopupSelectionCancelled;
		this.PopupMenuList.AddMenuItem(this.PopupCancelButton, -1);
        RatingView.gameObject.SetActive(false);
    }

	private void Update()
	{
		if (IsInQueue)
		{
			queueTime += Time.deltaTime;
			if (!foundOpponent)
			{
				// The time splits into whole minutes and seconds: 125.4 seconds reads 02:05. Once
				// an opponent is found, the timer text stays "Found Opponent!".
				QueueTimer.text = string.Format(Utils.LOCA("Time in Queue - {0}"), string.Format("{0:00}:{1:00}", (int)queueTime / 60, (int)queueTime % 60));
			}
		}
        else if (bIsFetchingRating)
        {
            timeFetchingRating += Time.deltaTime;
            if (timeFetchingRating >= kFetchRatingTimeOutInSeconds)
            {
                Close();
                DisplayNoConnectionDialogue();
            }
        }
    }

	public void Open(OnlineArenaNPC npc)
	{
		NPC = npc;
		if (AbstractPlatform.Instance.AreOnlineFeaturesAvailable())
		{
			this.IsOpen = true;

			// Stays disabled until OnGetUserRating has a rating and six active monsters.
			StartMatchmakingButton.SetDisabled(true);

			MenuList.Open(true, 0f);
			GameStateManager.Instance.StartCinematic(this, false);
			UIController.Instance.ShadeLayer.Show(gameObject);

			CheckBann();
		}
		else
		{
			// When offline, only the error popup is shown. IsOpen stays false and no cinematic
			// starts, so there is nothing to close.
			DisplayNoConnectionDialogue();
		}
	}

	private void CheckBann()
	{
		AbstractPlatform.Instance.GetBannedPlayers(OnGetBannedPlayers);
	}

	private void OnGetBannedPlayers(System.Collections.Generic.List<OnlinePlayerID> bannedPlayers)
	{
		OnlinePlayerID onlinePlayerId = AbstractPlatform.Instance.GetOnlinePlayerID();

		foreach (OnlinePlayerID bannedPlayer in bannedPlayers)
		{
			// Players are matched on UserID alone. A banned player gets the message and the menu
			// closes before any rating request is made.
			if (onlinePlayerId.UserID == bannedPlayer.UserID)
			{
				PopupController.Instance.ShowMessage(Utils.LOCA("Not Available"), Utils.LOCA("Your account has been banned from participating in online matchmaking. Contact the developers to lift the ban."), null);
				Close();
				return;
			}
		}

		UpdateRating();
	}

	private void UpdateRating()
	{
		bIsFetchingRating = true;
		timeFetchingRating = 0f;

		LossesString.text = string.Empty;
		WinsString.text = string.Empty;
		RatingString.text = Utils.LOCA("Loading Rating...");
		// The loading text moves to x = 0 while rating, wins and losses are hidden.
		// OnGetUserRating puts it back at OriginalRatingTextPos.
		RatingString.transform.localPosition = Utils.VectorChangeX(RatingString.transform.localPosition, 0f);
        RatingView.gameObject.SetActive(false);

        int rating;
		if (AbstractPlatform.Instance.GetUserStat(Utils.GetUserStatName(EUserStat.OpponentRating), out rating))
        {
			// A positive stored opponent rating is handed to MultiplayerController, which updates
			// the rating. Zero or less asks the platform for the user rating directly. Both report
			// to OnGetUserRating.
			if (rating > 0)
			{
				MultiplayerController.Instance.OpponentRating = rating;

				MultiplayerController.Instance.UpdateRating(false, true, OnGetUserRating);
			}
			else
			{
				AbstractPlatform.Instance.GetUserRating(OnGetUserRating);
			}
		}
		else
		{
			// Failing to read the stat is treated like a lost connection.
			Close();
			DisplayNoConnectionDialogue();
		}
	}

	private void OnGetUserRating(int rating, int[] details)
	{
		// Ignores answers that come after the timeout or a Close, since both clear the flag.
		if (!bIsFetchingRating)
		{
			return;
		}

		bIsFetchingRating = false;

		if (!IsOpen)
		{
			// Request must have failed
			return;
		}

		MultiplayerController.Instance.Rating = rating;

		RatingString.text = Utils.LOCA("Rating:");
		RatingString.transform.localPosition = OriginalRatingTextPos;
        RatingView.gameObject.SetActive(true);
        RatingView.ShowRating(rating, false);

        // details is read by ERating index for losses and victories.
        LossesString.text = Utils.LOCA("Losses:") + GameDefines.GetSpaceChar() + details[(int)ERating.Losses].ToString();
		WinsString.text = Utils.LOCA("Wins:") + GameDefines.GetSpaceChar() + details[(int)ERating.Victories].ToString();

		// Matchmaking needs at least six active monsters; CheckTeamValidity then checks that they
		// are distinct.
		StartMatchmakingButton.SetDisabled(PlayerController.Instance.Monsters.Active.Count < 6);
	}

	public void MatchStart()
	{
		this.IsInQueue = false;
		this.PopupMenuList.Close(true, false);
		UIController.Instance.ShadeLayer.Hide(this.PopupMenuList.gameObject);
		this.Close();
	}

	public void FoundOpponent(bool found)
	{
		this.foundOpponent = found;

		if (found)
			this.QueueTimer.text = Utils.LOCA("Found Opponent!");
	}

	private void OnItemSelected(MenuListItem item)
	{
		if (item == this.StartMatchmakingButton)
		{
			if (CheckTeamValidity())
			{
				if (CheckMonsterValidity())
				{
					this.queueTime = 0f;
					this.MenuList.SetLocked(true);
					// The popup list holds only a cancel entry, and both its selection and its
					// cancel handler call CancelMatchmaking.
					this.PopupMenuList.Open(true, 0f);
					UIController.Instance.ShadeLayer.Show(this.PopupMenuList.gameObject);
					GameController.Instance.Matchmaking.StartMatchmaking();
					this.IsInQueue = true;
					this.foundOpponent = false;
				}
				else
				{
					this.MenuList.SetLocked(true);
					PopupController.Instance.ShowMessage(Utils.LOCA("Team invalid"), Utils.LOCA("Some of your monsters are not valid."), new PopupController.PopupDelegate(this.ConfirmInvalidTeamMessage));
				}
			}
			else
			{
				this.MenuList.SetLocked(true);
				PopupController.Instance.ShowMessage(Utils.LOCA("Team invalid"), Utils.LOCA("For online matchmaking, your Monster team needs to consist of six different Monsters."), new PopupController.PopupDelegate(this.ConfirmInvalidTeamMessage));
			}
		}
		else
		{
			this.Close();
		}
	}

	private void ConfirmInvalidTeamMessage()
	{
		this.MenuList.SetLocked(false);
	}

	/// <summary>
	/// Compares every pair of active monsters: IDs 3, 5 and 3 fail on the repeated 3. A team with
	/// more than one MonsterFamiliar also fails, and zero or one is allowed.
	/// </summary>
	private bool CheckTeamValidity()
	{
		int friendCount = 0;
		foreach (Monster checkMonster in PlayerController.Instance.Monsters.Active)
		{

			if(checkMonster.GetComponent<MonsterFamiliar>() != null){
				friendCount+=1;
			}


			foreach (Monster compareMonster in PlayerController.Instance.Monsters.Active)
			{
				if (compareMonster != checkMonster && compareMonster.ID == checkMonster.ID)
				{
					return false;
				}
			}
		}

		if(friendCount > 1) return false;

		return true;
	}

	/// <summary>
	/// Three checks must pass: each monster's own validity check; each once-only equipment type
	/// worn at most once across the whole team; and no monster wearing two items of the same type.
	/// Two monsters each wearing the same once-only type reach a count of 2 and fail.
	/// </summary>
	private bool CheckMonsterValidity()
	{
		foreach (Monster current in PlayerController.Instance.Monsters.Active)
		{
			if (!current.CheckMonsterValidity())
			{
				return false;
			}
		}
		foreach (GameObject uniqueEquipment in GameController.Instance.EquipmentAvailableOnlyOnce)
		{
			int equippedCount = 0;
			foreach (Monster monster in PlayerController.Instance.Monsters.Active)
			{
				Equipment[] equipment = monster.Equipment.Equipment;
				for (int i = 0; i < equipment.Length; i++)
				{
					Equipment equippedItem = equipment[i];
					if (equippedItem != null && equippedItem.IsSameEquipmentType(uniqueEquipment.GetComponent<Equipment>()))
					{
						equippedCount++;
						if (equippedCount > 1)
						{
							return false;
						}
					}
				}
			}
		}
		foreach (Monster monster in PlayerController.Instance.Monsters.Active)
		{
			// Checks each pair of slots once: j runs to the second-to-last slot and k starts after
			// j.
			for (int j = 0; j < monster.Equipment.Equipment.Length - 1; j++)
			{
				for (int k = j + 1; k < monster.Equipment.Equipment.Length; k++)
				{
					if (monster.Equipment.Equipment[j] != null && monster.Equipment.Equipment[k] != null && monster.Equipment.Equipment[j].IsSameEquipmentType(monster.Equipment.Equipment[k]))
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	private void OnPopupItemSelected(MenuListItem item)
	{
		this.CancelMatchmaking();
	}

	private void OnPopupSelectionCancelled()
	{
		this.CancelMatchmaking();
	}

	private void Close()
	{
		// Clearing the flag makes any rating answer still on its way do nothing.
		bIsFetchingRating = false;

		this.IsOpen = false;
		this.MenuList.Close(true, false);
		// Ends the cinematic started in Open. Close also runs on paths where Open never started
		// one, such as the timeout.
		GameStateManager.Instance.EndCinematic(this);
		UIController.Instance.ShadeLayer.Hide(gameObject);
	}

	public void CancelMatchmaking()
	{
		this.IsInQueue = false;
		this.PopupMenuList.Close(true, false);
		UIController.Instance.ShadeLayer.Hide(this.PopupMenuList.gameObject);

		// While another popup is showing, matchmaking is not ended here and the main list stays
		// locked; dismissing ShowError's popup unlocks it through ConfirmCancelMatchmakingMessage.
		if (!PopupController.Instance.IsOpen)
		{
			GameController.Instance.Matchmaking.EndMatchmaking();
			this.MenuList.SetLocked(false);
		}
	}

	public void ShowError(string error)
	{
		PopupController.Instance.ShowMessage(Utils.LOCA("Error"), error, new PopupController.PopupDelegate(this.ConfirmCancelMatchmakingMessage));
	}

	private void ConfirmCancelMatchmakingMessage()
	{
		this.MenuList.SetLocked(false);
	}

	private void DisplayNoConnectionDialogue()
	{
		ShowError(Utils.LOCA("Online features unavaible"));
	}
}
