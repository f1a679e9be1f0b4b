/*
 * Lists the levels of one combat skill so the player can choose which one to use. Open starts from
 * the highest level the current monster has available and follows ParentAction links downward,
 * adding one item per level and disabling the levels the monster cannot use. It then wires the
 * callbacks and sizes the background and header to fit the list. Hovering an item previews that
 * level. Selecting locks the list and hands the action to CombatController. Cancelling returns the
 * hover state to the main combat menu.
 */
using UnityEngine;

public class LevelSelectMenu : MonoBehaviour {

	public tk2dTiledSprite Header;
	public tk2dSlicedSprite Background;

	public MenuList MenuList;

	public Vector2 BorderSize;

	public bool IsOpen {
		get;
		protected set;
	}

	/// <summary>
	/// Resting position of the list root, captured in Awake so that each Open offsets from the same
	/// point instead of accumulating shifts.
	/// </summary>
	protected Vector3 originalPos;

	void Awake() {

		originalPos = MenuList.RootElement.transform.localPosition;
	}

	void Start() {
		
		gameObject.SetActive( false );
	}

	public void Open( BaseAction action ) {

		IsOpen = true;

		MenuList.Clear(); 

		int disableCount = 0;
		
		// Items are added from this highest level downward, so index 0 is the highest level.
		action = CombatController.Instance.CurrentMonster.SkillManager.GetHighestAvailableSkill( action );

		while( action != null ) {

			MenuListItem item = MenuList.AddDisplayable( action );
			item.GetComponent<CombatMenuItem>().LevelIcon.gameObject.SetActive( false );
			item.GetComponent<CombatMenuItem>().SetAction( action, true, CombatController.Instance.CurrentMonster );
			item.SetDisabled( !action.CanUseAction( CombatController.Instance.CurrentMonster ) );

			if ( item.IsDisabled )
				++disableCount;
			
			action = action.ParentAction;
		}

		MenuList.Open( true );
		// Selects the item whose index equals the number of disabled items. That is the first
		// usable item when the disabled ones are the leading entries.
		MenuList.SelectByIndex( disableCount, false );

		MenuList.OnItemHovered = OnItemHovered;
		MenuList.OnSelectionCancelled = OnSelectionCancelled;
		MenuList.OnItemSelected = OnItemSelected;

		Background.dimensions = MenuList.CurrentSize + BorderSize;
		// Moves the list down 9 units for each item fewer than five. For example, three items
		// shift it 18 units down.
		MenuList.RootElement.transform.localPosition = originalPos + Vector3.down * ( 5 - MenuList.DisplayableItemCount ) * 9f;

		Header.dimensions = new Vector2( Background.dimensions.x - 6, Header.dimensions.y );

		Header.transform.localPosition = Utils.VectorChangeY( Header.transform.localPosition, MenuList.CurrentSize.y / 2f + 2f );
	}

	public void Close() {

		IsOpen = false;
		MenuList.Close( true, false );
	}

	protected void OnSelectionCancelled() {

		CombatController.Instance.CancelActionLevelSelection();
		Close();
		// Re-hovers the main menu's current item so its tooltip and preview come back after this
		// submenu closes.
		CombatUIController.Instance.Menu.OnItemHovered( CombatUIController.Instance.Menu.MenuList.CurrentSelected );
	}

	protected void OnItemHovered( MenuListItem item ) {

		BaseAction action = (BaseAction)item.Displayable;
		CombatUIController.Instance.Tooltip.Open( action, CombatController.Instance.CurrentMonster );
		CombatController.Instance.PreviewAction( action );
	}

	protected void OnItemSelected( MenuListItem item ) {

		MenuList.SetLocked( true );
		CombatController.Instance.SelectAction( (BaseAction)item.Displayable );
	}
}
