/*
 * Lists a fixed number of save slots, either to start a new game in one of them or to load one.
 * InitSavegames builds the slot items once and reads each slot's file, falling back to a backup.
 * Open then enables slots according to the mode. A new game may first ask to overwrite, then runs
 * character choice and naming, then fades out and loads the starting area; loading fades out and
 * loads the slot after one second. The slot list is locked while those dialogs are up and unlocked
 * when they are cancelled.
 */
using UnityEngine;
using System.IO;

public class SaveGameMenu : MonoBehaviour {
	public tk2dTextMesh HeaderText;
	public MenuList MenuList;
	
	public MainMenu MainMenu;
	
	public int SaveGameSlotCount = 9;
	protected System.Collections.Generic.List<SaveGameSlot> saveGameSlots = new System.Collections.Generic.List<SaveGameSlot>();

	public bool HasSavegames {
		get;
		protected set;
	}
	
	protected bool isNewGame;
	protected int slotToBeLoaded;
	
	/// <summary>
	/// Must run before Open. Slot index i reads "Savegame{i+1}.dat", so slot 0 is Savegame1.dat. An
	/// exception leaves only that slot empty, and the loop continues.
	/// </summary>
	public void InitSavegames() {
		gameObject.SetActive(false);
		
		for (int i = 0; i < SaveGameSlotCount; ++i) {
			MenuListItem item = MenuList.AddDisplayable(null);
			saveGameSlots.Add(item.GetComponent<SaveGameSlot>());
		}
		
		MenuList.OnItemHovered = OnItemHovered;
		MenuList.OnItemSelected = OnItemSelected;
		MenuList.OnSelectionCancelled = OnSelectionCancelled;

		HasSavegames = false;
		for (int i = 0; i < SaveGameSlotCount; ++i) {
			try {
				string path = SaveGameManager.Instance.GetSavegameReadPath("Savegame" + (i + 1) + ".dat");
				if (System.IO.File.Exists(path)) {
					SaveGameData data = SaveGameManager.Instance.LoadSaveGame(path);

					// The backup is tried only when the main file exists but fails to load.
					if (data == null) {
						string fallbackPath = SaveGameManager.Instance.GetBackupSavegamePath("Savegame" + (i + 1) + ".dat");
						if (System.IO.File.Exists(fallbackPath)) {
							data = SaveGameManager.Instance.LoadSaveGame(fallbackPath);
						}
					}
					
					saveGameSlots[i].SetData(data);
					if (data != null)
						HasSavegames = true;
				}
				else {
					saveGameSlots[i].SetData(null);
				}
			}
			catch (System.Exception e) {
				Debug.Log("InitSavegames exception: " + e.ToString());
				saveGameSlots[i].SetData(null);
			}
		}
	}
	
	/// <summary>
	/// In load mode only slots with data are selectable; for a new game all are. The first
	/// selectable slot is preselected on pages of three, so slot 4 becomes list 1, item 1.
	/// </summary>
	public void Open(bool newGame) {
		isNewGame = newGame;
		int i = 0;
		int firstSelectable = -1;
		foreach (SaveGameSlot slot in saveGameSlots) {
			slot.MenuListItem.IsSelectable = (slot.SaveData != null || newGame);
			if (slot.MenuListItem.IsSelectable && firstSelectable == -1)
				firstSelectable = i;
			++i;
		}

		HeaderText.text = newGame ? Utils.LOCA("Select save slot", ELoca.UI) : Utils.LOCA("Load Game", ELoca.UI);
		MenuList.Open(true);

		MenuList.SelectList(firstSelectable / 3, false, firstSelectable % 3);
	}
	
	private void Close() {
		MenuList.Close(true, true);
	}
	
	private void OnItemSelected(MenuListItem item) {
		SaveGameSlot slot = item.GetComponent<SaveGameSlot>();
		// The same index is used as the target slot for a new game and as the slot to load.
		slotToBeLoaded = saveGameSlots.IndexOf(slot);
		
		if (isNewGame) {
			if (slot.SaveData != null) {
				PopupController.Instance.ShowRequest(Utils.LOCA("Delete?", ELoca.UI), 
					Utils.LOCA("Delete existing progress?", ELoca.UI), StartNewGame, OnNewGameCancelled);
				MenuList.SetLocked(true);
			}
			else
				StartNewGame();
		}
		else {
			// LoadGame runs once the one-second fade to black ends.
			Timer.StartTimer(MainMenu.gameObject, 1f, LoadGame);
			OverlayController.Instance.StartFadeOut(Color.black, 1f);
			
			Close();		
			MainMenu.MenuList.Close(true, false);
		}
	}
	
	/// <summary>
	/// Deselects every slot, then expands only those on the current page, where index /
	/// MaxItemsPerList equals CurrentListIndex.
	/// </summary>
	private void OnItemHovered(MenuListItem item) {
		foreach (SaveGameSlot otherItem in saveGameSlots) {
			otherItem.SetSelected(false);
			otherItem.SetExpanded(saveGameSlots.IndexOf(otherItem) / MenuList.MaxItemsPerList == MenuList.CurrentListIndex);
		}
			
		item.GetComponent<SaveGameSlot>().SetSelected(true);
	}

	private void LoadGame() {	
		#pragma warning disable
		UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("MainMenu");
		HideGameVersion();
		SaveGameManager.Instance.LoadSaveGame(saveGameSlots[slotToBeLoaded].SaveData, slotToBeLoaded);
	}
	
	/// <summary>
	/// Locks the slot list for the character and naming dialogs; OnCancelHeroVisuals unlocks it
	/// again.
	/// </summary>
	private void StartNewGame() {
		MenuList.SetLocked(true);
		HideGameVersion();
		
		UIController.Instance.ChooseCharacter.Open(false, ConfirmHeroVisuals, OnCancelHeroVisuals);
	}
	
	private void ConfirmHeroVisuals() {
		UIController.Instance.NameMenu.Open(Utils.LOCA("Name your character", ELoca.UI), string.Empty, ConfirmHeroName, OnNameCancelled);
	}
	
	private void HideGameVersion() {
		if (!GameController.IsTestVersion)
			UIController.Instance.VersionString.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Fades out and starts the new game one second later.
	/// </summary>
	private void ConfirmHeroName(string name) {
		PlayerController.Instance.PlayerName = name;
		
		Close();
		MainMenu.MenuList.Close(true, false);
		Timer.StartTimer(MainMenu.gameObject, 1f, StartNewGameTransition);
		OverlayController.Instance.StartFadeOut(Color.black, 1f);
	}
	
	/// <summary>
	/// The save slot is set before LoadStartingArea.
	/// </summary>
	private void StartNewGameTransition() {
		#pragma warning disable
		UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("MainMenu");
		SaveGameManager.Instance.SaveGameSlot = slotToBeLoaded;
		GameController.Instance.LoadStartingArea();
	}
	
	private void OnNewGameCancelled() {
		MenuList.SetLocked(false);
	}
	
	private void OnCancelHeroVisuals() {
		MenuList.SetLocked(false);
	}
	
	/// <summary>
	/// Cancelling the name returns to character choice, not to the slot list.
	/// </summary>
	private void OnNameCancelled() {
		UIController.Instance.ChooseCharacter.Open(false, ConfirmHeroVisuals, OnCancelHeroVisuals);
	}
	
	private void OnSelectionCancelled() {
		Close();
		
		MainMenu.ReturnFromSubMenu();
	}
}
