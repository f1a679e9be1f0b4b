/*
 * Lets the player pick between two character-appearance items and writes the choice to
 * PlayerController. Open stores the mode and the callbacks. For a new game the pick is applied at
 * once, and the confirm callback runs half a second after closing. For an old save a popup
 * confirms first, and the cinematic is ended here instead of calling back.
 */
using UnityEngine;

public class ChooseCharacterMenu : MonoBehaviour
{
    public MenuList MenuList;
    public MenuListItem VisualMale;
    public MenuListItem VisualFemale;

    public delegate void ConfirmVisualsDelegate();

    protected bool isChoosingForOldSavegame;
    protected ConfirmVisualsDelegate confirmFunction;
    protected System.Action cancelFunction;

    private void Start()
    {
        gameObject.SetActive(false);
        MenuList.OnItemSelected = new MenuList.ItemSelectedFunction(OnMenuItemSelected);
        MenuList.OnSelectionCancelled = new MenuList.SelectionCancelledFunction(OnMenuItemSelectionCancelled);

        // Item order sets the stored values: list index 0 gives enum value 1, and index 1 gives
        // value 2.
        MenuList.AddMenuItem(VisualMale);
        MenuList.AddMenuItem(VisualFemale);
    }

    public void Open(bool isChoosingForOldSavegame, ConfirmVisualsDelegate confirmFunction = null, System.Action cancelFunction = null)
    {
        this.confirmFunction = confirmFunction;
        this.cancelFunction = cancelFunction;
        this.isChoosingForOldSavegame = isChoosingForOldSavegame;

        MenuList.Open();
    }

    private void Close()
    {
        MenuList.Close();
    }

    private void OnMenuItemSelected(MenuListItem menuItem)
    {
        // CancelVisuals unlocks the list if the popup is declined.
        MenuList.SetLocked(true);
        if (isChoosingForOldSavegame)
        {
            PopupController.Instance.ShowRequest(Utils.LOCA("Confirmation", ELoca.UI), Utils.LOCA("Choose this visuals for your save game?", ELoca.UI), new PopupController.PopupDelegate(ConfirmVisuals), new PopupController.PopupDelegate(CancelVisuals));
        }
        else
        {
            PlayerController.Instance.CharacterVisuals = (ECharacterVisuals)(MenuList.CurrentListIndex + 1);
            Close();
            Timer.StartTimer(gameObject, 0.5f, new Timer.TimeoutFunction(TriggerConfirmFunction), false);
        }
    }

    private void OnMenuItemSelectionCancelled()
    {
        // With no cancel callback, cancelling is ignored and the menu stays open.
        if (cancelFunction != null)
        {
            Close();
            cancelFunction();
        }
    }

    private void CancelVisuals()
    {
        MenuList.SetLocked(false);
    }

    private void ConfirmVisuals()
    {
        PlayerController.Instance.CharacterVisuals = (ECharacterVisuals)(MenuList.CurrentListIndex + 1);
        Close();
        // A Female choice continues to the name menu, which ends the cinematic once a name is
        // entered or the menu is cancelled; any other choice ends it here.
        if (PlayerController.Instance.CharacterVisuals == ECharacterVisuals.Female)
        {
            UIController.Instance.NameMenu.Open(Utils.LOCA("Name your character", ELoca.UI), PlayerController.Instance.PlayerName, new NameMenu.ConfirmNameDelegate(ConfirmName), new System.Action(OnNameCancelled));
        }
        else
        {
            GameController.Instance.GameState.EndCinematic(this);
        }
    }

    private void ConfirmName(string name)
    {
        // The entered name replaces the stored player name before the cinematic ends.
        PlayerController.Instance.PlayerName = name;
        GameController.Instance.GameState.EndCinematic(this);
    }

    private void OnNameCancelled()
    {
        Close();
        GameController.Instance.GameState.EndCinematic(this);
    }

    private void TriggerConfirmFunction()
    {
        confirmFunction();
    }
}
