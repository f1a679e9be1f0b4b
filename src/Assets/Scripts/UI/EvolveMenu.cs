/*
 * Lists the player's catalysts. Selecting one stores it in CurrentCatalyst, locks the list and
 * opens the monster selector to choose an evolve target. ReturnFromMonsterSelection unlocks the
 * list again. Open starts a cinematic state and hides the minimap, and Close reverses both.
 */
using UnityEngine;

public class EvolveMenu : MonoBehaviour {
	public MenuList MenuList;
	
	public tk2dTiledSprite Header;
	public tk2dSlicedSprite Background;
	
	protected bool sell;
	protected GameObject trader;
	
	public Catalyst CurrentCatalyst{ get; protected set; }

	void Start(){
		gameObject.SetActive( false );
		
		MenuList.OnItemSelected += OnItemSelected;
		MenuList.OnSelectionCancelled += OnSelectionCancelled;
	}
	
	public void Open(){
		UpdateMenuList();
		
		MenuList.Open();
		
		gameObject.SetActive( true );
		
		GameStateManager.Instance.StartCinematic( this, false );
		
		UIController.Instance.Minimap.Hide(true);
	}
	
	void UpdateMenuList(){
		MenuList.Clear();
		
		foreach( InventoryItem item in PlayerController.Instance.Inventory.Catalysts ){
			MenuList.AddDisplayable( item );
		}
		
		// The background is 10 units wider than the list and the header 6 units narrower than the
		// background.
		Background.dimensions = new Vector2( MenuList.TotalSize.x + 10f, Background.dimensions.y );
		Header.dimensions = new Vector2( Background.dimensions.x - 6f, Header.dimensions.y );
	}
	
	public void Close(){
		MenuList.Close( true, false );
		
		GameStateManager.Instance.EndCinematic( this );
		
		UIController.Instance.Minimap.Show();
	}
	
	protected void OnItemSelected( MenuListItem menuItem ){
		MenuList.SetLocked(true);
		
		InventoryItem item = menuItem.Displayable as InventoryItem;
		
		// The catalyst stays available here for whatever handles the chosen target.
		CurrentCatalyst = item.Catalyst;
		
		IngameMenuController.Instance.MonsterSelector.Open( MonsterSelector.MonsterSelectType.SelectEvolveTarget );
	}
	
	public void ReturnFromMonsterSelection(){
		MenuList.SetLocked(false);
	}
	
	protected void OnSelectionCancelled(){
		Close();
	}
}
