/*
 * Drives a name-entry screen where the name is built either by picking on-screen keys from a
 * MenuList or by typing into a backing input field run by DirectKeyboardSupport. Open stores the
 * callbacks and starting name. The flag bDirectInputMode then decides which path may change
 * currentName: key picks go through MenuItemSelected, AppendCharacter and Backspace, and typed
 * text goes through the field's validation and change callbacks. Both paths end in Confirm, which
 * asks in a popup; Yes hands the name to the confirm callback and closes, No returns to the active
 * mode. Update redraws the name with a blinking cursor and re-centres it after each change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NameMenu : MonoBehaviour
{
	public delegate void ConfirmNameDelegate(string name);

	public tk2dTextMesh Header;

	public tk2dTextMesh Name;

	public List<MenuListItem> CharacterKeys;

	public MenuListItem ShiftKey;

	public MenuListItem SpaceKey;

	public MenuListItem BackspaceKey;

	public MenuListItem ConfirmKey;

	public MenuListItem ZeroKey;

	public MenuListItem CancelKey;

	public MenuList MenuList;

	public GameObject PlayerSprite;

	public tk2dTextMesh InvisibleTestText;

	public DirectKeyboardSupport DirectKeyboardSupportHandler;

	protected NameMenu.ConfirmNameDelegate onConfirmName;

	protected System.Action onCancelName;

	protected string currentName;

	/// <summary>
	/// Limit on the number of characters, used by AppendCharacter, by the typed-text validation and
	/// for hiding the cursor once the name is full.
	/// </summary>
	public int MaxCharacters = 15;
	
	/// <summary>
	/// Limit on the measured width of the name, which is separate from the character count: a name
	/// of wide glyphs can be refused before it reaches MaxCharacters.
	/// </summary>
	public int MaxNameLength = 80;

	/// <summary>
	/// Starts true so the labels of the letter keys read in upper case until the first character is
	/// entered.
	/// </summary>
	protected bool IsShiftPressed = true;

	protected Vector3 originalNamePos;

	private bool bDisplayedTextDirty;

	protected bool firstCharacterTyped;

	/// <summary>
	/// lastSelectedList and lastSelectedIndex remember the key under the cursor when direct mode
	/// starts, so leaving direct mode can put the selection back there.
	/// </summary>
	protected int lastSelectedList;

	protected int lastSelectedIndex;

	private bool bDirectInputMode;

	private bool bIgnoreNextCancel;

	/// <summary>
	/// Characters refused by ValidateDirectKeyboardInput no matter which font the name uses.
	/// </summary>
	private static readonly char[] kForbiddenCharacters = new char[] { '<', '>', '\0', '\n', '\t', '@' };

    private void Awake()
	{
		this.MenuList.OnItemSelected = new MenuList.ItemSelectedFunction(this.MenuItemSelected);
		this.MenuList.OnSelectionCancelled = new MenuList.SelectionCancelledFunction(this.MenuSelectionCancelled);

		// Captured once, before any re-centring. Update then only replaces x, so the y and z of
		// the name keep their scene values.
		originalNamePos = Name.transform.localPosition;

		DirectKeyboardSupportHandler.AddListeners(OnBackingInputFieldValueChanged, OnBackingInputFieldEndEdit);
		DirectKeyboardSupportHandler.SetValidation(ValidateDirectKeyboardInput, MaxCharacters);
    }

	private void Start()
	{
		for (int i = 0; i < this.CharacterKeys.Count; i++)
		{
			// Spreads the character keys over fourteen lists: key 0 goes to list 0, key 13 to list
			// 13, and key 14 to list 0 again.
			this.MenuList.AddMenuItem(this.CharacterKeys[i], i % 14);
		}
		this.MenuList.AddMenuItem(this.ShiftKey, 0);
		// The space key is registered in lists 1 to 5, confirm in 7 to 9 and cancel in 11 to 13,
		// so each of these keys is reachable from several of the fourteen lists.
		this.MenuList.AddMenuItem(this.SpaceKey, 1);
		this.MenuList.AddMenuItem(this.SpaceKey, 2);
		this.MenuList.AddMenuItem(this.SpaceKey, 3);
		this.MenuList.AddMenuItem(this.SpaceKey, 4);
		this.MenuList.AddMenuItem(this.SpaceKey, 5);
		this.MenuList.AddMenuItem(this.BackspaceKey, 6);
		this.MenuList.AddMenuItem(this.ConfirmKey, 7);
		this.MenuList.AddMenuItem(this.ConfirmKey, 8);
		this.MenuList.AddMenuItem(this.ConfirmKey, 9);
		this.MenuList.AddMenuItem(this.ZeroKey, 10);
		this.MenuList.AddMenuItem(this.CancelKey, 11);
		this.MenuList.AddMenuItem(this.CancelKey, 12);
		this.MenuList.AddMenuItem(this.CancelKey, 13);

		// The menu starts hidden and disabled; IsOpen reads false until Open sets enabled again.
		enabled = false;
		gameObject.SetActive(false);
	}

	public void Open(string headline, string defaultName, NameMenu.ConfirmNameDelegate onConfirmName, System.Action onCancelName = null, bool isPlayerName = false)
	{
		this.onConfirmName = onConfirmName;
		this.onCancelName = onCancelName;
		this.currentName = defaultName;
		this.Header.text = headline;
		this.firstCharacterTyped = false;

		// Leaves any direct mode from an earlier session before the new name state is used; the
		// real mode is chosen at the end of Open, after the list is open.
		SetIsInDirectInputMode(false);

		// Confirm is greyed out for an empty starting name, and Cancel is greyed out when no
		// cancel callback was given.
		this.ConfirmKey.SetDisabled(this.currentName.Length == 0);
		this.CancelKey.SetDisabled(!this.AllowCancel());
		this.MenuList.DefaultListIndex = 7;
		this.MenuList.Open(true, 0f);
		this.MenuList.SelectByIndex(3, false);

        PlayerSprite.SetActive(isPlayerName);
        // currentName must not be null here, since its Length is read and UpdateText appends to
        // it.
        Utils.UpdateProtagonistVisuals(PlayerSprite.GetComponent<tk2dSpriteAnimator>(), PlayerController.Instance.CharacterVisuals);
		PlayerSprite.GetComponent<tk2dSpriteAnimator>().Play("walk");
        UIController.Instance.ShadeLayer.Show(base.gameObject);
        DirtyDisplay();
		enabled = true;

		SetIsInDirectInputMode(InputController.Instance.CurrentlyUsingKeyboard);
	}

	protected void Close()
	{
		SetIsInDirectInputMode(false);

		this.MenuList.Close(true, false);
        UIController.Instance.ShadeLayer.Hide(base.gameObject);
		enabled = false;
	}

	private void MenuItemSelected(MenuListItem menuItem)
	{
		if (bDirectInputMode)
		{
			return;
		}

		if (menuItem == this.ShiftKey)
		{
			this.IsShiftPressed = !this.IsShiftPressed;
			this.UpdateShiftState();
		}
		else if (menuItem == this.BackspaceKey)
		{
			this.MenuSelectionCancelled();
		}
		else if (menuItem == this.CancelKey)
		{
			if (AllowCancel())
			{
				this.CancelNameEntry();
			}
		}
		else if (menuItem == this.ConfirmKey)
		{
			this.Confirm();
		}
		else if (menuItem == this.SpaceKey)
		{
			this.AppendCharacter(' ');
		}
		else if (menuItem == this.ZeroKey)
		{
			this.AppendCharacter('0');
		}
		else
		{
			// Any other key adds the first character of its label, and UpdateShiftState has
			// already set that label's case.
			this.AppendCharacter(menuItem.Text.text[0]);
		}
	}

	protected void ConfirmNaming()
	{
		// The callback runs before Close, so it still sees the menu as open.
		this.onConfirmName(this.currentName);
		this.Close();
	}

	/// <summary>
	/// Handles the No answer of the confirm popup: the typing field gets the current name back, or
	/// the key list that Confirm locked is unlocked.
	/// </summary>
	protected void CancelNaming()
	{
		if (bDirectInputMode)
		{
			DirectKeyboardSupportHandler.Activate(currentName);
		}
		else
		{
			this.MenuList.SetLocked(false);
		}
	}

	protected void CancelNameEntry()
	{
		if (AllowCancel())
		{
			// Close runs first, so the menu is already shut when the cancel callback runs.
			this.Close();
			this.onCancelName();
		}
	}

	protected void UpdateShiftState()
	{
		foreach (MenuListItem current in this.CharacterKeys)
		{
			string keyLabel = current.Text.text;
			// Punctuation labels are left as they are; every other label is upper case while shift
			// is on or the name is empty, and lower case otherwise.
			if (!(keyLabel == ".") && !(keyLabel == "-") && (!(keyLabel == "_")) && !(keyLabel == "^"))
			{
				if (this.IsShiftPressed || this.currentName.Length == 0)
				{
					current.Text.text = keyLabel.ToUpper();
				}
				else
				{
					current.Text.text = keyLabel.ToLower();
				}
			}
		}
	}

	private void Update()
	{
		UpdateText();

		if (bDisplayedTextDirty)
		{
			bDisplayedTextDirty = false;

			Vector3 namePosition = this.originalNamePos;
			float nameWidth = 0f;
			if (Utils.ContainsAsianText(currentName))
			{
				nameWidth = Utils.CalculateEstimatedWidthInAsianFont(currentName);
			}
			else
			{
				// For non-Asian text the width comes from the name mesh itself, while Asian text
				// uses an estimate from Utils.
				nameWidth = this.Name.GetEstimatedMeshBoundsForString(this.currentName).size.x;
			}
			// Centres on the original position: a name 41 units wide gives -round(20.5) = -20.
			namePosition.x = -Mathf.Round(nameWidth / 2f);
			this.Name.transform.localPosition = namePosition;
		}

		if (InputController.Instance.GetKeyDown(EInputType.ToggleDirectKeyboardInput))
		{
			ToggleDirectInputMode();
		}
	}

	private void UpdateText()
	{
		// The blink period comes from the whole number of third-seconds since the level loaded: at
		// 0.5 s, 1.5 truncates to 1, which is odd, so there is no underscore; at 0.7 s, 2.1 gives
		// 2, so there is one. The cursor is hidden once the name holds MaxCharacters characters.
		string displayedName = this.currentName + ((((int)(Time.timeSinceLevelLoad * 3f) % 2 == 0 && currentName.Length < MaxCharacters) ? "_" : ""));
		if (this.Name.text != displayedName)
		{
			this.Name.text = displayedName;
		}
	}

	private void MenuSelectionCancelled()
	{
		// The cancel input erases a character while the menu keys are active and there is text.
		// Otherwise it closes the menu, if a cancel callback exists.
		if (!bDirectInputMode && this.currentName.Length > 0)
		{
			// The flag is set when the backing field's edit was cancelled; it swallows the next
			// cancel here so that the same press doesn't also erase a character.
			if (bIgnoreNextCancel)
			{
				bIgnoreNextCancel = false;
				return;
			}

			this.Backspace();
		}
		else if (AllowCancel())
		{
			this.CancelNameEntry();
		}
	}

	private void Confirm()
	{
		DirectKeyboardSupportHandler.Deactivate();

		this.MenuList.SetLocked(true);
		// The '^' doubling applies only to the popup text. ConfirmNaming passes the unchanged
		// currentName.
		PopupController.Instance.ShowRequest(Utils.LOCA("Confirm"), string.Format(Utils.LOCA("Name {0}?"), GameDefines.FormatTextAsInfo(currentName.Replace("^", "^^"), false)), new PopupController.PopupDelegate(this.ConfirmNaming), new PopupController.PopupDelegate(this.CancelNaming), false);
	}

	private void AppendCharacter(char character)
	{
		if (bDirectInputMode)
		{
			Debug.LogError("Can't append a character normally whilst in direct input mode!");
			return;
		}

		if (this.currentName.Length < MaxCharacters)
		{
			// The width test measures the name as it stands, before the new character is added.
			if (InvisibleTestText.GetEstimatedMeshBoundsForString(currentName).size.x < this.MaxNameLength)
			{
				this.currentName += character.ToString();
				this.DirtyDisplay();
				// The first key entered turns shift off: with an empty start, typing "A" switches
				// the letter labels to lower case for the next key.
				if (!this.firstCharacterTyped)
				{
					this.firstCharacterTyped = true;
					this.IsShiftPressed = false;
					this.UpdateShiftState();
				}
				this.ConfirmKey.SetDisabled(this.currentName.Length == 0);
				if (this.currentName.Length == 0 || this.currentName.Length == 1)
				{
					this.UpdateShiftState();
				}
			}
		}
	}

	private void Backspace()
	{
		if (bDirectInputMode)
		{
			Debug.LogError("Can't remove a character normally whilst in direct input mode!");
			return;
		}

		if (this.currentName.Length > 0)
		{
			this.currentName = this.currentName.Substring(0, this.currentName.Length - 1);
			this.DirtyDisplay();
			if (this.currentName.Length == 0)
			{
				this.UpdateShiftState();
			}
			this.ConfirmKey.SetDisabled(this.currentName.Length == 0);
		}
	}

	private void DirtyDisplay()
	{
		// Asian text refreshes the name mesh at once. In every case the re-centring is left to the
		// next Update.
		if (Utils.ContainsAsianText(currentName))
		{
			UpdateText();
		}

		bDisplayedTextDirty = true;
	}

	public bool IsOpen()
	{
		return enabled;
	}

	public void ToggleDirectInputMode()
	{
		if (IsOpen())
		{
			SetIsInDirectInputMode(!bDirectInputMode);
		}
	}

	private bool AllowCancel()
	{
		return onCancelName != null;
	}

	private void SetIsInDirectInputMode(bool bIsInDirectInputMode)
	{
		// Entering direct mode saves and clears the key selection, locks the list and hands
		// currentName to the input field.
		bDirectInputMode = bIsInDirectInputMode;
		
		if (bIsInDirectInputMode)
		{
			lastSelectedIndex = MenuList.CurrentIndex;
			lastSelectedList = MenuList.CurrentListIndex;
			MenuList.SelectNothing();
			MenuList.SetLocked(true);

			DirectKeyboardSupportHandler.Activate(currentName);
		}
		else
		{
			DirectKeyboardSupportHandler.Deactivate();

			MenuList.SetLocked(false);

			// The saved selection is restored only while the list is still selecting. Confirm and
			// the shift labels are worked out again because typed text changed the name without
			// updating them.
			if (MenuList.IsSelecting)
			{
				MenuList.SelectList(lastSelectedList, false, lastSelectedIndex);
			}

			ConfirmKey.SetDisabled(currentName.Length == 0);
			UpdateShiftState();
			InputController.Instance.ForceMouseSelectionUpdate(); // for PC, so that keyboard/mouse switch works
		}
	}

	private char ValidateDirectKeyboardInput(string currentText, int index, char newCharacter)
	{
		// Returns '\0' for a rejected character and the character otherwise. With MaxCharacters at
		// 15, a 15-character text rejects every further character.
		if (currentText.Length >= MaxCharacters || IsForbiddenCharacter(newCharacter))
		{
			return '\0';
		}

		// Asian characters must be supported and fit the estimated Asian width. Other characters
		// must exist in the small font and fit the width measured by InvisibleTestText.
		if (Utils.IsAsianChar(newCharacter) || Utils.ContainsAsianText(currentName))
		{
			if (!Utils.IsSupportedAsianCharacter(newCharacter) || Utils.CalculateEstimatedWidthInAsianFont(currentText + "" + newCharacter) >= MaxNameLength)
			{
				return '\0';
			}
		}
		else if (!Prefabs.Instance.SmallFont.charDict.ContainsKey(newCharacter) || InvisibleTestText.GetEstimatedMeshBoundsForString(currentText + "" + newCharacter).size.x >= MaxNameLength)
		{
			return '\0';
		}

		return newCharacter;
	}

	private void OnBackingInputFieldValueChanged(string newValue)
	{
		// Changes that come after the field was cancelled are not copied into the name.
		if (bDirectInputMode && !DirectKeyboardSupportHandler.WasCancelled())
		{
			this.currentName = newValue;
			DirtyDisplay();

			if (!this.firstCharacterTyped)
			{
				this.firstCharacterTyped = true;
				// Clears shift without relabelling the keys; SetIsInDirectInputMode updates the
				// labels when the menu keys come back.
				this.IsShiftPressed = false;
			}
		}
	}

	private void OnBackingInputFieldEndEdit(string finalValue)
	{
		if (bDirectInputMode)
		{
			// Ending the edit has three results: a cancelled edit goes back to the keys and
			// swallows the next cancel, an empty value goes back to the keys, and any other value
			// becomes the name and opens the confirm popup.
			if (DirectKeyboardSupportHandler.WasCancelled())
			{
				SetIsInDirectInputMode(false);
				bIgnoreNextCancel = true;
			}
			else if (string.IsNullOrEmpty(finalValue))
			{
				SetIsInDirectInputMode(false);
			}
			else
			{
				this.currentName = finalValue;
				Confirm();
			}
		}
	}

	private bool IsForbiddenCharacter(char c)
	{
		for (int i = 0, length = kForbiddenCharacters.Length; i != length; ++i)
		{
			if (kForbiddenCharacters[i] == c)
			{
				return true;
			}
		}

		return false;
	}
}
