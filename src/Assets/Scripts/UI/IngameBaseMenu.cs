/*
 * Main in-game menu: Start fills the list in a fixed order and hides it, Open pauses the player
 * and follower animations, and Close resumes them. Selecting an item locks the list and opens a
 * submenu. Equipment, Skills, Party and Status first go through monster selection in the summary
 * view, which reports back through MonsterSelected or MonsterSelectionCancelled. Pressing past the
 * list's side edge moves focus to the summary team list.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class IngameBaseMenu : MonoBehaviour {
	public MenuListItem MenuItemInventory;
	public MenuListItem MenuItemEquipment;
	public MenuListItem MenuItemSkills;
	public MenuListItem MenuItemParty;
	public MenuListItem MenuItemStatus;
	public MenuListItem MenuItemMonsterJournal;
	public MenuListItem MenuItemTalk;
	public MenuListItem MenuItemMap;
	public MenuListItem MenuItemOptions;
	public MenuListItem MenuItemQuit;
		
	public MenuList MenuList;
	/// <summary>
	/// Remembers the row that was selected when focus moved to the summary list.
	/// </summary>
	public int LastSelectedIndex{ get; set; }
	
	public void Open(){		
		gameObject.SetActive( true );
		
		PlayerController.Instance.Animator.Pause();
		PlayerController.Instance.Follower.Animator.Pause();
		
		// The journal row stays disabled until the "enableMonsterJournal" progress flag is set.
		MenuItemMonsterJournal.SetDisabled( !ProgressManager.Instance.GetBool("enableMonsterJournal") );
		
		MenuList.Open();
	}
	
	/// <summary>
	/// If the list still has focus, this only unlocks it; otherwise the whole menu closes.
	/// </summary>
	public void MonsterSelectionCancelled(){
		if( MenuList.IsSelecting )
			MenuList.SetLocked(false);
		else
			Close();
	}
	
	/// <summary>
	/// Opens the submenu that matches the row that started the monster selection.
	/// </summary>
	public void MonsterSelected( Monster monster ){
		if( MenuList.CurrentSelected == MenuItemEquipment ){
			UIController.Instance.IngameMenu.Equipment.Open( monster );
		}else if( MenuList.CurrentSelected == MenuItemSkills ){
			UIController.Instance.IngameMenu.Skills.Open( monster );
		}else if( MenuList.CurrentSelected == MenuItemStatus ){
			UIController.Instance.IngameMenu.StatusMenu.Open( monster );
		}
	}
	
	protected void Start(){	
		MenuList.AddMenuItem( MenuItemInventory );
		MenuList.AddMenuItem( MenuItemEquipment );
		MenuList.AddMenuItem( MenuItemSkills );
		MenuList.AddMenuItem( MenuItemParty );
		MenuList.AddMenuItem( MenuItemStatus );
		MenuList.AddMenuItem( MenuItemMonsterJournal );
		MenuList.AddMenuItem( MenuItemTalk );
		MenuList.AddMenuItem( MenuItemMap );
		MenuList.AddMenuItem( MenuItemOptions );
		MenuList.AddMenuItem( MenuItemQuit );
		
		MenuList.OnSelectionCancelled = OnSelectionCancelled;
		MenuList.OnItemSelected = OnItemSelected;
		MenuList.OnReachedBounds = OnPressedToSide;
		
		gameObject.SetActive( false );
	}
	
	/// <summary>
	/// Each branch locks the list so it ignores input while its submenu is open.
	/// </summary>
	protected void OnItemSelected( MenuListItem item ){
		if( MenuList.CurrentSelected == MenuItemInventory ){
			MenuList.SetLocked(true);
			
			UIController.Instance.IngameMenu.Inventory.Open( InventoryMenu.EOpenType.Normal );
			
		}else if( item == MenuItemQuit ){	
			// On Quit the menu closes, and the game saves. Only a successful save fades to black
			// over 0.5 s and, after 0.5 s, calls GoBackToMainMenu.
			OnSelectionCancelled();
			
			if( SaveGameManager.Instance.SaveGame() ){
				OverlayController.Instance.StartFadeOut( Color.black, 0.5f );
				
				GameStateManager.Instance.SetState( GameStateManager.GameStates.ChangingScene );
				
				Timer.StartTimer( gameObject, 0.5f, GoBackToMainMenu );
			}
		}else if( item == MenuItemEquipment || item == MenuItemSkills || item == MenuItemParty || item == MenuItemStatus ){
			MenuList.SetLocked(true);
			
			UIController.Instance.IngameMenu.Summary.StartMonsterSelection();
		}else if( item == MenuItemMap ){
			MenuList.SetLocked(true);
			
			UIController.Instance.IngameMenu.Map.Open( MapMenu.EOpenType.IngameMenu );
		}else if( item == MenuItemOptions ){
			
			MenuList.SetLocked(true);
			UIController.Instance.OptionsMenu.Open( true );
			
		}else if( item == MenuItemMonsterJournal ){
			
			MenuList.SetLocked(true);
			UIController.Instance.IngameMenu.MonsterJournal.Open();
			
		}else if( item == MenuItemTalk ){
			
			MenuList.SetLocked(true);
			IngameMenuController.Instance.TalkMenu.Open();
			
		}
	}
	
	/// <summary>
	/// Hands focus to the summary team list. Going left picks index min(2, active count - 1) * 3,
	/// e.g. 3 active monsters give 6 and 1 gives 0; going right picks 0.
	/// </summary>
	protected void OnPressedToSide( int direction ){
		LastSelectedIndex = MenuList.CurrentIndex;
		MenuList.SetSelecting( false, 0 );
		
		UIController.Instance.IngameMenu.Summary.MenuList.SetSelecting(true,0);
		UIController.Instance.IngameMenu.Summary.SetTeamMenuVisible(true);
		
		UIController.Instance.IngameMenu.Summary.MenuList.SpecialBehaviorOnHorizontalBounds = true;
		int indexToSelect = (direction==-1) ? Mathf.Min( 2, PlayerController.Instance.Monsters.Active.Count-1 ) * 3 : 0;
		UIController.Instance.IngameMenu.Summary.MenuList.SelectList( indexToSelect, false, 1 );
		
		SFXController.Instance.PlaySFX( SFXController.Instance.SFXMenuNavigate );
	}
	
	public void Close(){
		PlayerController.Instance.Animator.Resume();
		PlayerController.Instance.Follower.Animator.Resume();
		
		UIController.Instance.IngameMenu.CloseMenu();
		MenuList.Close(true,false);
	}
	
	protected void OnSelectionCancelled(){
		Close();
	}
	
	/// <summary>
	/// Unloads the current scene, clears player data, loads the main menu additively and resets the
	/// player to the origin.
	/// </summary>
	public void GoBackToMainMenu(){
		GameController.Instance.UnloadCurrentScene();
		
		GameController.Instance.ChangeType = GameController.SceneChangeType.ToMainMenu;
		
		PlayerController.Instance.Follower.SetVisible(false);
		GameController.Instance.ClearPlayerData(true);
		
		SceneManager.LoadScene("MainMenu", LoadSceneMode.Additive);
		
		PlayerController.Instance.Physics.SetPlayerPosition( Vector3.zero );
	}
}
