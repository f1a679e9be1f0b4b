/*
 * Holds the in-game menu's submenus and coordinates opening, closing and returning from them.
 * OpenMenu switches the game state to IngameMenu, shades the screen and opens the base menu and
 * summary. CloseMenu restores Exploring and closes the summary. ReturnFromSubmenu refreshes the
 * summary and unlocks whichever menu list was selecting.
 */
using UnityEngine;

public class IngameMenuController : MonoBehaviour
{
    #region Variables Declaration
    public IngameBaseMenu BaseMenu;
	public IngameMenuSummary Summary;
    public MonsterMenu MonsterMenu;
    public EquipmentMenu Equipment;
    public SkillMenu Skills;
    public InventoryMenu Inventory;
    public MapMenu Map;
    public GameObject MainMenuRoot;
	public MonsterJournal MonsterJournal;
	public MonsterSelector MonsterSelector;
	public MonsterShiftMenu ShiftSelector;
	public MonsterTeamMenu TeamMenu;
    public StatusMenu StatusMenu;
    public TalkMenu TalkMenu;
	
	/// <summary>
	/// Instance is not stored here; it resolves through UIController's IngameMenu reference on each
	/// access.
	/// </summary>
	public static IngameMenuController Instance
	{
		get { return UIController.Instance.IngameMenu;}
	}
    #endregion
    #region Initialization
    public void OpenMenu()
    {
        GameController.Instance.GameState.SetState(GameStateManager.GameStates.IngameMenu,0);
        UIController.Instance.AreaTitle.Hide();
        UIController.Instance.ShadeLayer.Show(gameObject);
        BaseMenu.Open();
        Summary.Open();
        UIController.Instance.Minimap.Hide(true);
    }

    public void CloseMenu()
    {
        GameController.Instance.GameState.SetState(GameStateManager.GameStates.Exploring,0);
        UIController.Instance.ShadeLayer.Hide(gameObject);
        // Only the summary is closed here, and it finishes its own close after a short timer.
        Summary.Close();
        UIController.Instance.Minimap.Show();
    }
    #endregion

    public void ReturnFromSubmenu()
    {
        // Pages are recomputed before the summaries, since a submenu may have changed the inactive
        // monster count and UpdateInactiveSummaries prints totalPages.
        Summary.UpdatePages();
        Summary.UpdateSummaries();
        // Unlocking goes to the deepest list still selecting: the monster menu, then the summary,
        // then the base menu.
        if (MonsterMenu.MenuList.IsSelecting)
        {
            MonsterMenu.MenuList.SetLocked(false);
        }
        else if (Summary.MenuList.IsSelecting)
        {
            Summary.MenuList.SetLocked(false);
        }
        else
        {
            BaseMenu.MenuList.SetLocked(false);
        }			
    }
    #region MonoBehaviours
    void Awake()
    {
        // Every submenu is activated so its own Awake and Start run. The summary's Start then
        // deactivates itself until it is opened.
        MainMenuRoot.gameObject.SetActive(true);
        BaseMenu.gameObject.SetActive(true);
        Summary.gameObject.SetActive(true);
        Equipment.gameObject.SetActive(true);
        Map.gameObject.SetActive(true);
        Inventory.gameObject.SetActive(true);
        Skills.gameObject.SetActive(true);
        MonsterSelector.gameObject.SetActive(true);
        MonsterJournal.gameObject.SetActive(true);
        ShiftSelector.gameObject.SetActive(true);
        MonsterMenu.gameObject.SetActive(true);
		TeamMenu.gameObject.SetActive(true);
        StatusMenu.gameObject.SetActive(true);
        TalkMenu.gameObject.SetActive(true);
    }
    #endregion
}
