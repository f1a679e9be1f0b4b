/*
 * Runs an options screen built from three focusable MenuLists (categories, option rows, footer)
 * and a caption list, and moves focus between them through the selection, cancel and
 * reached-bounds callbacks set in Awake. Hovering a category rebuilds the option rows through
 * ClearOptions and AddOption or AddInputLine, which fill parallel per-row lists that the handlers
 * later index by the row under the cursor. Value rows change with left and right, choice rows open
 * an OptionPopup, and input rows start a Rewired InputMapper session to rebind player 0's keyboard
 * map. Open records a snapshot that Undo restores per category. Close refuses to finish while any
 * action has no keyboard binding; otherwise it applies and saves everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class OptionsMenu : MonoBehaviour
{
	/// <summary>
	/// Two inputs that may share one key: when a new binding collides with a binding of its
	/// partner, OnConflictFound answers Add so both actions keep the key, whichever of the two is
	/// being assigned.
	/// </summary>
	[Serializable]
	public struct AssignableInputPair
	{
		public EInputType Input1;
		public EInputType Input2;
	}

	/// <summary>
	/// Derived in GetCurrentCategory from the category item that is current; any unmatched item
	/// counts as Gameplay.
	/// </summary>
	protected enum ECategory
	{
		Gameplay,
		Input,
		Audio,
		Video
	}

	public MainMenu MainMenu { get; set; }

	public MenuList CategoryMenu;
	public MenuList FooterMenu;
	public MenuList BaseOptions;
	public MenuList Captions;
	public MenuListItem GameplayCategory;
	public MenuListItem InputCategory;
	public MenuListItem AudioCategory;
	public MenuListItem VideoCategory;
	public MenuListItem BackButton;
	public MenuListItem UndoButton;
	public MenuListItem DefaultsButton;
	public UIOpeningAnim OpeningAnim;
	public GameObject ValueSlider;
	public GameObject InputPopup;
	/// <summary>
	/// Internal option key of each row, compared against literal names in the select and change
	/// handlers; one entry per AddOption or AddInputLine call.
	/// </summary>
	protected List<string> optionNames = new List<string>();
	/// <summary>
	/// One flag per AddOption row; input rows add none, so on the input page this list is empty and
	/// the readers check Count first.
	/// </summary>
	protected List<bool> isValue = new List<bool>();
	/// <summary>
	/// One axis range per input line, parallel to inputs, used to filter which bindings count as
	/// shown for that line.
	/// </summary>
	protected List<AxisRange> axisRanges = new List<AxisRange>();
	protected List<EInputType> inputs = new List<EInputType>();
	/// <summary>
	/// Two entries per input line, one per slot: a binding id, or -1 for an empty slot. So input
	/// line k owns entries 2k and 2k+1.
	/// </summary>
	protected List<int> mapIDs = new List<int>();
	public List<AssignableInputPair> AssignableInputPairs;
	public GameObject InputButtonRoot;
	public List<ButtonView> InputButtons;
	public OptionPopup OptionPopup;
	protected bool ingameMenu;
	protected List<Resolution> availableResolutions = new List<Resolution>();
	protected Vector3 CaptionsOriginalPos;
	private OptionsSnapshot optionsSnapshot;

	protected Controller KeyboardController
	{
		get { return ReInput.players.GetPlayer(0).controllers.GetController(ControllerType.Keyboard, 0); }
	}

	protected ControllerMap ControllerMap
	{
		// Looked up on every access, so it reflects the new map after Undo or Defaults replace the
		// keyboard maps.
		get { return ReInput.players.GetPlayer(0).controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default"); }
	}

	protected InputMapper inputMapper
	{
		get { return InputMapper.Default; }
	}

	void Awake()
	{
		CategoryMenu.OnItemHovered = OnCategoryHovered;
		CategoryMenu.OnItemSelected = OnCategorySelected;
		CategoryMenu.OnSelectionCancelled = OnCategoryCancelled;
		CategoryMenu.OnReachedBounds = OnCategoryReachedBounds;

		BaseOptions.OnItemHovered = OnOptionsHovered;
		BaseOptions.OnItemSelected = OnOptionsSelected;
		BaseOptions.OnSelectionCancelled = OnOptionsCancelled;
		BaseOptions.OnReachedBounds = OnOptionsReachedBounds;

		FooterMenu.OnItemSelected = OnFooterSelected;
		FooterMenu.OnSelectionCancelled = OnFooterCancelled;
		FooterMenu.OnReachedBounds = OnFooterReachedBounds;

		// Listening gives up after 5 seconds, rejects modifier combinations but accepts a modifier
		// key alone, ignores mouse movement, and adds rather than replaces on conflict unless
		// OnConflictFound answers otherwise.
		inputMapper.options.timeout = 5f;
		inputMapper.options.allowKeyboardKeysWithModifiers = false;
		inputMapper.options.allowKeyboardModifierKeyAsPrimary = true;
		inputMapper.options.defaultActionWhenConflictFound = InputMapper.ConflictResponse.Add;
		inputMapper.options.ignoreMouseXAxis = true;
		inputMapper.options.ignoreMouseYAxis = true;

		// Subscribed once here and not removed; these three handlers drive the rebinding flow that
		// OnOptionsSelected starts.
		inputMapper.InputMappedEvent += OnInputMapped;
		inputMapper.StoppedEvent += OnInputStopped;
		inputMapper.ConflictFoundEvent += OnConflictFound;

		OptionPopup.gameObject.SetActive(true);

		// Stored so ClearOptions can undo the shift that ShowInputOptions applies to the captions.
		CaptionsOriginalPos = Captions.transform.localPosition;
	}

	void Start()
	{
		// The menu stays hidden until Open is called; the category and footer items are added
		// once, here.
		gameObject.SetActive(false);

		CategoryMenu.AddMenuItem(GameplayCategory);
		CategoryMenu.AddMenuItem(InputCategory);
		CategoryMenu.AddMenuItem(AudioCategory);
		CategoryMenu.AddMenuItem(VideoCategory);

		FooterMenu.AddMenuItem(BackButton);
		FooterMenu.AddMenuItem(UndoButton);
		FooterMenu.AddMenuItem(DefaultsButton);
	}

	public void Open(bool ingameMenu)
	{
		// Decides in Close whether control goes back to the in-game menu or to MainMenu, and in
		// OnLanguageChanged whether the main menu is relocalized.
		this.ingameMenu = ingameMenu;

		OpeningAnim.Open();
		CategoryMenu.Open(true);

		UIController.Instance.ShadeLayer.Show(gameObject);

		ValueSlider.gameObject.SetActive(false);
		InputPopup.SetActive(false);

		// make a copy of all options that can be changed so we can undo when cancelled
		optionsSnapshot = new OptionsSnapshot(OptionsManager.Instance, ReInput.players.GetPlayer(0));

		// Subscribe to listen for language changed event
		OptionsManager.Instance.OnLanguageChanged += OnLanguageChanged;
	}

	protected void ShowGameplayOptions()
	{
		ClearOptions();

		// Language and Controller Icons are not value rows: they open a popup on select instead of
		// reacting to left and right.
		AddOption("Language", Utils.LOCA("Language", ELoca.UI), Utils.LocalizeString(OptionsManager.Instance.GetLanguage().ToString(), true), false);

		AddOption("Combat Speed", Utils.LOCA("Combat Speed", ELoca.UI),
			"x " + OptionsManager.Instance.GetCombatSpeedMultiplicator(), true);

		// Stored as a fraction and shown as a percentage, e.g. 0.35 displays as "35%".
		AddOption("Axis Threshold", Utils.LOCA("Gamepad Axis Threshold", ELoca.UI),
			(OptionsManager.Instance.OptionsData.AxisTreshold * 100f) + "%", true);

		AddOption("Screen Shake", Utils.LOCA("Screen Shake", ELoca.UI),
			GetBoolScring(!OptionsManager.Instance.OptionsData.DisableScreenShake), true);

		AddOption("Preview Dodge Chance", Utils.LOCA("Preview Dodge Chance", ELoca.UI),
			GetBoolScring(OptionsManager.Instance.OptionsData.ShowDodgeChance), true);

		AddOption("Controller Icons", Utils.LOCA("Controller Icons", ELoca.UI),
			Utils.LocalizeString(OptionsManager.Instance.GetControllerGlyphPreference().ToString(), true), false);

		Captions.UpdateItemPositions(false);
		BaseOptions.UpdateItemPositions(false);
	}

	protected string GetBoolScring(bool value)
	{
		return value ? Utils.LOCA("On", ELoca.UI) : Utils.LOCA("Off", ELoca.UI);
	}

	protected void ShowInputOptions()
	{
		ClearOptions();

		// Input rows use two caption columns, so the captions move right by 40 and the slot items
		// in the loop below move outward by 42.
		Captions.transform.localPosition = CaptionsOriginalPos + Vector3.right * 40;

		AddInputLine("Confirm", Utils.LOCA("Confirm", ELoca.UI), EInputType.Confirm, 0, AxisRange.Full);
		AddInputLine("Cancel", Utils.LOCA("Cancel", ELoca.UI), EInputType.Cancel, 1, AxisRange.Full);
		AddInputLine("Jump", Utils.LOCA("Jump", ELoca.UI), EInputType.Jump, 0, AxisRange.Full);
		AddInputLine("Menu", Utils.LOCA("Menu", ELoca.UI), EInputType.Menu, 1, AxisRange.Full);
		AddInputLine("Up", Utils.LOCA("Up", ELoca.UI), EInputType.Up, 0, AxisRange.Positive);
		AddInputLine("Down", Utils.LOCA("Down", ELoca.UI), EInputType.Down, 1, AxisRange.Negative);
		AddInputLine("Left", Utils.LOCA("Left", ELoca.UI), EInputType.Left, 0, AxisRange.Negative);
		AddInputLine("Right", Utils.LOCA("Right", ELoca.UI), EInputType.Right, 1, AxisRange.Positive);
		AddInputLine("Left Monster", Utils.LOCA("Left Monster", ELoca.UI), EInputType.LeftMonster, 0, AxisRange.Full);
		AddInputLine("Right Monster", Utils.LOCA("Right Monster", ELoca.UI), EInputType.RightMonster, 1, AxisRange.Full);
		AddInputLine("Interact", Utils.LOCA("Interact", ELoca.UI), EInputType.Interact, 0, AxisRange.Full);
		AddInputLine("Buff Info", Utils.LOCA("Buff Info", ELoca.UI), EInputType.BuffInfo, 1, AxisRange.Full);

		AddInputLine("Map", Utils.LOCA("Map", ELoca.UI), EInputType.Map, 0, AxisRange.Full);
		// Lines alternate columns 0 and 1, so each BaseOptions row holds two input lines; the
		// index math in OnOptionsSelected and UnassignKey relies on this order.
		AddInputLine("Keyboard", Utils.LOCA("Text Input", ELoca.UI), EInputType.ToggleDirectKeyboardInput, 1, AxisRange.Full);

		Captions.UpdateItemPositions(false);
		BaseOptions.UpdateItemPositions(false);

		// Lists 0 and 1 hold the two slots of column 0 and shift left; lists 2 and 3 hold column 1
		// and shift right.
		for ( int x = 0 ; x < 2 ; x++ )
		{
			for ( int y = 0 ; y < 2 ; y++ )
			{
				foreach ( var menuItem in BaseOptions.Lists[x * 2 + y] )
				{
					MonoBehaviour mb = menuItem;
					Vector3 pos = mb.transform.localPosition;
					pos.x = pos.x + 42 * ( x == 0 ? -1 : 1 );
					mb.transform.localPosition = pos;
				}
			}
		}
	}

	protected void ShowAudioOptions()
	{
		ClearOptions();

		AddOption("Music Volume", Utils.LOCA("Music Volume", ELoca.UI),
			(OptionsManager.Instance.OptionsData.VolumeBGM * 100f) + "%", true);

		AddOption("SFX Volume", Utils.LOCA("SFX Volume", ELoca.UI),
			(OptionsManager.Instance.OptionsData.VolumeSFX * 100f) + "%", true);

		AddOption("Battle Theme", Utils.LOCA("Alternative Battle Theme", ELoca.UI),
			GetBoolScring(OptionsManager.Instance.OptionsData.AlternativeBattleTheme), true);

		Captions.UpdateItemPositions(false);
		BaseOptions.UpdateItemPositions(false);
	}

	protected void ShowVideoOptions()
	{
		ClearOptions();

		AddOption("Resolution", Utils.LOCA("Resolution", ELoca.UI),
			Screen.width + " x " + Screen.height, false);

		AddOption("Screen Mode", Utils.LOCA("Screen Mode", ELoca.UI),
			GetScreenModeString(OptionsManager.Instance.GetCurrentScreenMode()), false);

		Captions.UpdateItemPositions(false);
		BaseOptions.UpdateItemPositions(false);
	}

	private void Close()
	{
		// Walks every EInputType value; the first action without a keyboard binding shows a
		// message and aborts the close, locking whichever of the category or footer list has focus
		// until ConfirmInputIssue unlocks it.
		for ( int i = 0 ; i < Enum.GetValues(typeof(EInputType)).Length ; ++i )
		{
			string action = InputController.GetActionMapping((EInputType)i);

			if ( ControllerMap.GetFirstElementMapWithAction(action) == null )
			{
				PopupController.Instance.ShowMessage(Utils.LOCA("Input Issue", ELoca.UI),
					Utils.LOCA("No key assigned to one of the input types.", ELoca.UI),
					ConfirmInputIssue);

				if ( CategoryMenu.IsSelecting )
				{
					CategoryMenu.SetLocked(true);
				}
				else if ( FooterMenu.IsSelecting )
				{
					FooterMenu.SetLocked(true);
				}

				return;
			}
		}

		if ( ingameMenu )
		{
			UIController.Instance.IngameMenu.BaseMenu.MenuList.SetLocked(false);
		}
		else
		{
			MainMenu.ReturnFromSubMenu();
		}

		// All three lists lose focus before the opening animation closes.
		BaseOptions.SetSelecting(false);
		CategoryMenu.SetSelecting(false);
		FooterMenu.SetSelecting(false);
		OpeningAnim.Close(false);

		UIController.Instance.ShadeLayer.Hide(gameObject);

		MainMenu = null;
		optionsSnapshot = null;

		// Unsub from language changed as no longer needed
		OptionsManager.Instance.OnLanguageChanged -= OnLanguageChanged;

		// Settings are applied before they are saved, and the input maps are saved together with
		// the options, so rebinds persist only through this path.
		OptionsManager.Instance.ApplySettings();
		SaveGameManager.Instance.SaveOptions();
		SaveGameManager.Instance.SaveVideoOptions();
		SaveGameManager.Instance.SaveInputMaps();
	}

	/// <summary>
	/// Unlocks the first list found with focus, checked in category, footer, options order; this
	/// undoes the lock set by Close, UnassignKey or the conflict path.
	/// </summary>
	private void ConfirmInputIssue()
	{
		if ( CategoryMenu.IsSelecting )
		{
			CategoryMenu.SetLocked(false);
		}
		else if ( FooterMenu.IsSelecting )
		{
			FooterMenu.SetLocked(false);
		}
		else if ( BaseOptions.IsSelecting )
		{
			BaseOptions.SetLocked(false);
		}
	}

	private ECategory GetCurrentCategory()
	{
		// Reads the first item of the category list that is current and compares it with the four
		// category items.
		MenuListItem currectCategoryMenuItem = CategoryMenu.Lists[CategoryMenu.CurrentListIndex][0];

		if ( currectCategoryMenuItem == InputCategory )
		{
			return ECategory.Input;
		}
		else if ( currectCategoryMenuItem == AudioCategory )
		{
			return ECategory.Audio;
		}
		else if ( currectCategoryMenuItem == VideoCategory )
		{
			return ECategory.Video;
		}

		return ECategory.Gameplay;
	}

	private bool CanLastInputBeUnasssigned(int index)
	{
		EInputType inputType = inputs[index];
		// Confirm, Cancel, Interact and the four directions must always keep a binding; any other
		// input may lose its last one.
		return inputType != EInputType.Confirm
				&& inputType != EInputType.Cancel
				&& inputType != EInputType.Interact
				&& inputType != EInputType.Left
				&& inputType != EInputType.Right
				&& inputType != EInputType.Up
				&& inputType != EInputType.Down;
	}

	private bool IsLastAssignedInput(int index)
	{
		EInputType inputType = inputs[index];
		AxisRange axisRange = axisRanges[index];

		int numBindings = 0;
		// Counts only bindings that ShowInField accepts for this line's axis range, so for Up
		// (Positive) a negative-side binding on the same action is not counted; zero bindings also
		// returns true.
		foreach ( ActionElementMap mapping in ControllerMap.ElementMapsWithAction(InputController.GetActionMapping(inputType)) )
		{
			if ( mapping.ShowInField(axisRange) )
			{
				++numBindings;
			}
		}

		return numBindings <= 1;
	}

	void Update()
	{
		// Acts only while the option rows have focus and accept input: left or right steps a value
		// row, and Interact clears a binding on the input page.
		if ( CanModifyOptions() )
		{
			if ( IsCurrentOptionAValue() )
			{
				if ( InputController.Instance.GetKeyDownContinuous(EInputType.Left) )
				{
					ChangeCurrentValue(-1);
				}
				else if ( InputController.Instance.GetKeyDownContinuous(EInputType.Right) )
				{
					ChangeCurrentValue(1);
				}
			}
			else if ( GetCurrentCategory() == ECategory.Input )
			{
				if ( InputController.Instance.GetKeyDown(EInputType.Interact) )
				{
					UnassignKey();
				}
			}
		}
	}

	/// <summary>
	/// Mouse hover can pull focus onto a list only while another list has unlocked focus, so
	/// hovering cannot escape a locked popup or rebind state.
	/// </summary>
	public void ProcessMouseInput()
	{
		CheckMouseMenuSwitch(CategoryMenu, FooterMenu, BaseOptions);
		CheckMouseMenuSwitch(FooterMenu, CategoryMenu, BaseOptions);
		CheckMouseMenuSwitch(BaseOptions, FooterMenu, CategoryMenu);

		// The slider belongs to an option row, so it is hidden whenever the option list loses
		// focus.
		if ( !BaseOptions.IsSelecting )
		{
			ValueSlider.gameObject.SetActive(false);
		}
	}

	private void CheckMouseMenuSwitch(MenuList menuToCheck, MenuList otherMenu1, MenuList otherMenu2)
	{
		// The && checks bind tighter than ||: the switch happens if either other list has focus
		// and is unlocked.
		if ( otherMenu1.IsSelecting && !otherMenu1.IsLocked || otherMenu2.IsSelecting && !otherMenu2.IsLocked )
		{
			MenuListItem hoveredMenuItem = Utils.GetHoveredMenuItem(menuToCheck);
			if ( hoveredMenuItem != null )
			{
				otherMenu1.SetSelecting(false);
				otherMenu2.SetSelecting(false);
				menuToCheck.SetSelecting(true);

				menuToCheck.SelectMenuItem(hoveredMenuItem, false);
			}
		}
	}

	private string GetResolutionString(Resolution resolution)
	{
		return resolution.width + " x " + resolution.height;
	}

	private string GetScreenModeString(EScreenMode mode)
	{
		switch ( mode )
		{
			case EScreenMode.Windowed:
				return Utils.LOCA("Windowed", ELoca.UI);
			case EScreenMode.FullScreen:
				return Utils.LOCA("Full Screen", ELoca.UI);
			case EScreenMode.FullBorderless:
				return Utils.LOCA("Borderless", ELoca.UI);
			default:
				// Any unlisted mode gives an empty label.
				return String.Empty;
		}
	}

	protected void ClearOptions()
	{
		BaseOptions.Clear();
		Captions.Clear();
		optionNames.Clear();
		isValue.Clear();
		axisRanges.Clear();
		inputs.Clear();
		mapIDs.Clear();

		// Resets the shift that the input page applies, so other pages draw their captions in the
		// original place.
		Captions.transform.localPosition = CaptionsOriginalPos;
	}

	protected void AddOption(string optionName, string caption, string display, bool isValue)
	{
		optionNames.Add(optionName);
		Captions.AddTextItem(caption);
		// List index -1 leaves the placement to BaseOptions.
		BaseOptions.AddTextItem(display, -1).SetDisabled(false);

		this.isValue.Add(isValue);
	}

	protected void AddInputLine(string optionName, string caption, EInputType input, int column, AxisRange axisRange)
	{
		optionNames.Add(optionName);
		// The caption goes into the column's caption list, while the bindings go into BaseOptions
		// lists column * 2 and column * 2 + 1.
		Captions.AddTextItem(caption, column);
		inputs.Add(input);

		int placed = 0;
		foreach ( var mapping in ControllerMap.ElementMapsWithAction(InputController.GetActionMapping(input)) )
		{
			if ( mapping.ShowInField(axisRange) )
			{
				// At most two bindings are shown per line; further matching bindings are skipped
				// and get no mapIDs entry.
				if ( placed > 1 )
				{
					break;
				}

				string text = mapping.elementIdentifierName;

				// Long key names are cut to 11 characters plus a period, e.g. a 15-character name
				// becomes 12 characters.
				if ( text.Length > 12 )
				{
					text = text.Substring(0, 11) + ".";
				}

				mapIDs.Add(mapping.id);
				BaseOptions.AddTextItem(text, column * 2 + placed);

				++placed;
			}
		}

		// Pads the unused slots with "-" and id -1 so each line always adds exactly two mapIDs
		// entries, keeping the 2k indexing intact.
		for ( int i = placed ; i < 2 ; ++i )
		{
			mapIDs.Add(-1);
			BaseOptions.AddTextItem("-", column * 2 + i);
		}

		axisRanges.Add(axisRange);
	}

	protected void OnCategoryHovered(MenuListItem menuItem)
	{
		// Every hover rebuilds the whole page; RefreshPage uses this same method to redraw the
		// current category.
		if ( menuItem == GameplayCategory )
		{
			ShowGameplayOptions();
		}
		else if ( menuItem == InputCategory )
		{
			ShowInputOptions();
		}
		else if ( menuItem == AudioCategory )
		{
			ShowAudioOptions();
		}
		else if ( menuItem == VideoCategory )
		{
			ShowVideoOptions();
		}

		InputButtonRoot.SetActive(GetCurrentCategory() == ECategory.Input);
	}

	protected void OnCategorySelected(MenuListItem menuItem)
	{
		CategoryMenu.Close();

		BaseOptions.SetSelecting(true);
		// Focus moves to the first item of list 0.
		BaseOptions.SelectList(0, false, 0);
	}

	protected void OnCategoryCancelled()
	{
		Close();
	}

	protected void OnCategoryReachedBounds(int direction)
	{
		CategoryMenu.Close();

		// The three lists form a cycle: at one bound of the categories focus goes to the first
		// option, at the other it goes to the footer.
		if ( direction == -1 )
		{
			BaseOptions.SetSelecting(true);
			BaseOptions.SelectList(0, false, 0);
		}
		else
		{
			FooterMenu.Open(true);
		}

		SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate);
	}

	protected void OnOptionsHovered(MenuListItem menuItem)
	{
		// Value rows place the slider on the hovered item; the Count check covers the input page,
		// where isValue is empty.
		if ( isValue.Count > 0 && isValue[GetCurrentOptionIndex()] )
		{
			ValueSlider.gameObject.SetActive(true);
			ValueSlider.transform.localPosition = menuItem.transform.localPosition;
		}
		else
		{
			ValueSlider.gameObject.SetActive(false);
		}
	}

	protected void OnOptionsSelected(MenuListItem menuItem)
	{
		string optionName = optionNames[GetCurrentOptionIndex()];

		if ( GetCurrentCategory() == ECategory.Input )
		{
			int index = BaseOptions.CurrentIndex * 4 + BaseOptions.CurrentListIndex;
			// A filled slot gives the binding to replace; an empty slot (-1) passes null, so the
			// mapper adds a new binding.
			ActionElementMap existingMap = ( mapIDs[index] >= 0 ) ? ControllerMap.GetElementMap(mapIDs[index]) : null;

			inputMapper.Start(new InputMapper.Context()
			{
				actionName = InputController.GetActionMapping(inputs[index / 2]),
				controllerMap = ControllerMap,
				actionRange = axisRanges[index / 2],
				actionElementMapToReplace = existingMap
			});

			InputPopup.SetActive(true);
			UIController.Instance.ShadeLayer.Show(InputPopup);
			// Options stay locked while listening; EndInput unlocks them after the mapper
			// finishes.
			BaseOptions.SetLocked(true);
		}
		else if ( optionName == "Combat Speed" )
		{
			// Selecting Combat Speed steps it by +1, the same step as pressing right.
			OptionsManager.Instance.ChangeCombatSpeed(1);
		}
		else if ( optionName == "Language" )
		{
			var optionsList = new List<string>();
			int startIndex = 0;

			// Unknown is left out of the popup list.
			for ( int x = 0 ; x < Enum.GetValues(typeof(ELanguage)).Length ; ++x )
			{
				if ( x != (int)ELanguage.Unknown )
				{
					optionsList.Add(Utils.LocalizeString(((ELanguage)x).ToString(), true));
					if ( x == (int)OptionsManager.Instance.GetLanguage() )
					{
						startIndex = x;
					}
				}
			}

			OpenOptionPopup(optionsList, Utils.LOCA("Language", ELoca.UI), startIndex);
		}
		else if ( optionName == "Controller Icons" )
		{
			var optionsList = new List<string>();
			int startIndex = 0;

			for ( int x = 0 ; x < Enum.GetValues(typeof(EControllerGlyphPreference)).Length ; ++x )
			{
				optionsList.Add(GameDefines.GetControllerGlyphName((EControllerGlyphPreference)x));
				if ( x == (int)OptionsManager.Instance.GetControllerGlyphPreference() )
				{
					startIndex = x;
				}
			}

			OpenOptionPopup(optionsList, Utils.LOCA("Controller Icons", ELoca.UI), startIndex);
		}
		else if ( optionName == "Screen Shake" )
		{
			OptionsManager.Instance.DisableScreenShake(!OptionsManager.Instance.OptionsData.DisableScreenShake);
		}
		else if ( optionName == "Screen Mode" )
		{
			var optionsList = new List<string>();
			int startIndex = 0;

			for ( int x = 0 ; x < Enum.GetValues(typeof(EScreenMode)).Length ; ++x )
			{
				optionsList.Add(GetScreenModeString((EScreenMode)x));

				if ( x == (int)OptionsManager.Instance.GetCurrentScreenMode() )
				{
					startIndex = x;
				}
			}

			OpenOptionPopup(optionsList, Utils.LOCA("Screen Mode", ELoca.UI), startIndex);
		}
		else if ( optionName == "Resolution" )
		{
			var optionsList = new List<string>();
			availableResolutions.Clear();
			int startIndex = 0;

			// Entries are deduplicated by width and height only, so resolutions that differ only
			// in refresh rate appear once; availableResolutions stays parallel to optionsList, so
			// a popup index maps back to a Resolution.
			foreach ( var resolution in Screen.resolutions )
			{
				bool bAlreadyExists = false;
				foreach ( var existingResolutionsEntry in availableResolutions )
				{
					if ( resolution.width >= 480 && resolution.height >= 270 &&
							resolution.width == existingResolutionsEntry.width && resolution.height == existingResolutionsEntry.height )
					{
						bAlreadyExists = true;
						break;
					}
				}

				if ( !bAlreadyExists )
				{
					// The start index is this entry's position in the list, matched against the
					// current screen size.
					if ( resolution.width == Screen.width && resolution.height == Screen.height )
					{
						startIndex = optionsList.Count;
					}

					optionsList.Add(GetResolutionString(resolution));
					availableResolutions.Add(resolution);
				}
			}

			OpenOptionPopup(optionsList, Utils.LOCA("Resolution", ELoca.UI), startIndex);
		}

		// Redraws the page so toggles and steps made above show at once.
		RefreshPage();
	}

	private void OpenOptionPopup(List<string> options, string caption, int startIndex)
	{
		// Options stay locked while the popup is open; FInishOptionPopup unlocks them.
		BaseOptions.SetLocked(true);
		OptionPopup.Open(options, caption, startIndex);
	}

	public void OnOptionPopupSelected(int index)
	{
		// A negative index changes nothing, but the delayed unlock and refresh still run.
		if ( index >= 0 )
		{
			string optionName = optionNames[GetCurrentOptionIndex()];

			if ( optionName == "Screen Mode" )
			{
				// The popup index is cast straight to EScreenMode, which matches the list built in
				// enum order in OnOptionsSelected.
				OptionsManager.Instance.SetResolution(Screen.currentResolution, (EScreenMode)index);
			}
			else if ( optionName == "Resolution" )
			{
				OptionsManager.Instance.SetResolution(availableResolutions[index]);
				// Cleared after use, so it holds entries only between opening the resolution popup
				// and choosing from it.
				availableResolutions.Clear();
			}
			else if ( optionName == "Language" )
			{
				if ( (int)OptionsManager.Instance.GetLanguage() != index )
				{
					OptionsManager.Instance.SetLanguage((ELanguage)index);
				}
			}
			else if ( optionName == "Controller Icons" )
			{
				if ( (int)OptionsManager.Instance.GetControllerGlyphPreference() != index )
				{
					OptionsManager.Instance.SetControllerGlyphPreference((EControllerGlyphPreference)index);
				}
			}
		}

		// The unlock and refresh run 0.05 seconds later through the timer, not during this call.
		Timer.StartTimer(gameObject, 0.05f, FInishOptionPopup, false);
	}

	private void FInishOptionPopup()
	{
		BaseOptions.SetLocked(false);
		RefreshPage();
	}

	public void ChangeCurrentValue(int direction)
	{
		string optionName = optionNames[GetCurrentOptionIndex()];

		if ( optionName == "Combat Speed" )
		{
			OptionsManager.Instance.ChangeCombatSpeed(direction);
		}
		else if ( optionName == "Axis Threshold" )
		{
			// Steps by one percentage point and rounds: 0.35 gives round(35 + 1) / 100 = 0.36,
			// while 0.90 gives 0.91, clamped back to 0.9; the range is 0.1 to 0.9.
			OptionsManager.Instance.SetAxisTreshold(Mathf.Clamp(Mathf.Round((OptionsManager.Instance.OptionsData.AxisTreshold) * 100f + direction) / 100f, 0.1f, 0.9f));
		}
		else if ( optionName == "Music Volume" )
		{
			// Each step moves the volume by 0.01.
			OptionsManager.Instance.SetVolumeBGM(OptionsManager.Instance.OptionsData.VolumeBGM + 0.01f * direction);
		}
		else if ( optionName == "SFX Volume" )
		{
			OptionsManager.Instance.SetVolumeSFX(OptionsManager.Instance.OptionsData.VolumeSFX + 0.01f * direction);
		}
		else if ( optionName == "Screen Shake" )
		{
			// Toggle options flip on either direction.
			OptionsManager.Instance.DisableScreenShake(!OptionsManager.Instance.OptionsData.DisableScreenShake);
		}
		else if ( optionName == "Battle Theme" )
		{
			OptionsManager.Instance.OptionsData.AlternativeBattleTheme = !OptionsManager.Instance.OptionsData.AlternativeBattleTheme;
		}
		else if ( optionName == "Preview Dodge Chance" )
		{
			OptionsManager.Instance.OptionsData.ShowDodgeChance = !OptionsManager.Instance.OptionsData.ShowDodgeChance;
		}

		SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate);
		RefreshPage();
	}

	protected int GetCurrentOptionIndex()
	{
		// On non-input pages each row has one item, so the row index is also the index into
		// optionNames and isValue.
		return BaseOptions.CurrentIndex;
	}

	protected void OnOptionsCancelled()
	{
		BaseOptions.Close();

		CategoryMenu.SetSelecting(true);
		// Focus goes back to the category that was current, so its page stays shown.
		CategoryMenu.SelectList(CategoryMenu.CurrentListIndex);

		ValueSlider.gameObject.SetActive(false);
	}

	protected void OnOptionsReachedBounds(int direction)
	{
		BaseOptions.Close();
		ValueSlider.gameObject.SetActive(false);

		// Continues the focus cycle: from the option rows, one bound leads to the footer and the
		// other back to the categories.
		if ( direction == -1 )
		{
			FooterMenu.Open(true);
		}
		else
		{
			CategoryMenu.SetSelecting(true);
			CategoryMenu.SelectList(CategoryMenu.CurrentListIndex);
		}

		SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate);
	}

	protected void OnFooterSelected(MenuListItem menuItem)
	{
		if ( menuItem == BackButton )
		{
			Close();
		}
		else if ( menuItem == UndoButton )
		{
			OptionsManager optionsManager = OptionsManager.Instance;

			// Undo restores only the category on screen, from the snapshot taken in Open.
			switch ( GetCurrentCategory() )
			{
				case ECategory.Audio:
					optionsManager.SetVolumeSFX(optionsSnapshot.optionsSaveGameData.VolumeSFX);
					optionsManager.SetVolumeBGM(optionsSnapshot.optionsSaveGameData.VolumeBGM);
					RefreshPage();
					break;
				case ECategory.Video:
					VideoOptionsSaveGameData videoOptions = optionsManager.VideoOptionsData;
					VideoOptionsSaveGameData videoSnapshotOptions = optionsSnapshot.videoOptionsSaveGameData;

					// The snapshot values are copied into the live video data, then applied.
					videoOptions.ScreenMode = videoSnapshotOptions.ScreenMode;
					videoOptions.ResolutionWidth = videoSnapshotOptions.ResolutionWidth;
					videoOptions.ResolutionHeight = videoSnapshotOptions.ResolutionHeight;
					videoOptions.ResolutionRefreshRate = videoSnapshotOptions.ResolutionRefreshRate;

					optionsManager.ApplyVideoSettings();

					// Defer page refresh slightly due to API not updating screen resolution immediately
					DeferRefreshPage(2);
					break;
				case ECategory.Gameplay:
					OptionsSaveGameData options = optionsManager.OptionsData;
					OptionsSaveGameData snapshotOptions = optionsSnapshot.optionsSaveGameData;
					// Compared before the value is overwritten, so SetLanguage runs only when the
					// language actually differs.
					bool bLanguageChanged = options.Language != snapshotOptions.Language;

					options.AxisTreshold = snapshotOptions.AxisTreshold;
					options.CombatSpeed = snapshotOptions.CombatSpeed;
					options.Language = snapshotOptions.Language;

					if ( bLanguageChanged )
					{
						OptionsManager.Instance.SetLanguage((ELanguage)options.Language);
					}

					RefreshPage();
					break;
				case ECategory.Input:
					var maps = ReInput.players.GetPlayer(0).controllers.maps;
					// Clears the keyboard maps and rebuilds them from the XML saved at Open,
					// discarding every rebind made since.
					maps.ClearMaps(ControllerType.Keyboard, true);
					maps.AddMapFromXml(ControllerType.Keyboard, 0, optionsSnapshot.keyboardMapXML);

					RefreshPage();
					break;
				default:
					Debug.LogWarning("Unexpected options category: " + GetCurrentCategory());
					break;
			}
		}
		else if ( menuItem == DefaultsButton )
		{
			OptionsManager optionsManager = OptionsManager.Instance;

			switch ( GetCurrentCategory() )
			{
				case ECategory.Audio:
					optionsManager.InitDefaultsAudio();
					RefreshPage();
					break;
				case ECategory.Video:
					optionsManager.InitDefaultsVideo();
					optionsManager.ApplyVideoSettings();

					// Defer page refresh slightly due to API not updating screen resolution immediately
					DeferRefreshPage(2);
					break;
				case ECategory.Gameplay:
					optionsManager.InitDefaultsGameplay();
					RefreshPage();
					break;
				case ECategory.Input:
					// Reloads the default keyboard maps; the ControllerMap property picks up the
					// new map on its next access.
					ReInput.players.GetPlayer(0).controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
					RefreshPage();
					break;
				default:
					Debug.LogWarning("Unexpected options category: " + GetCurrentCategory());
					break;
			}
		}
	}

	protected void OnFooterCancelled()
	{
		Close();
	}

	protected void OnFooterReachedBounds(int direction)
	{
		FooterMenu.Close();

		if ( direction == -1 )
		{
			CategoryMenu.SetSelecting(true);
			CategoryMenu.SelectList(CategoryMenu.CurrentListIndex);
		}
		else
		{
			BaseOptions.SetSelecting(true);
			// Entering from the footer lands on the last item of list 0.
			BaseOptions.SelectList(0, false, BaseOptions.GetItemCountInList(0) - 1);
		}

		SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate);
	}

	protected void RefreshPage()
	{
		// Re-runs the hover handler for the current category, which rebuilds the rows, then
		// updates every input button.
		OnCategoryHovered(CategoryMenu.Lists[CategoryMenu.CurrentListIndex][0]);

		foreach ( var button in InputButtons )
		{
			button.UpdateKey();
		}
	}

	protected void OnInputMapped(InputMapper.InputMappedEventData data)
	{
		InputPopup.SetActive(false);
		UIController.Instance.ShadeLayer.Hide(InputPopup);
		RefreshPage();
		// Hides the prompt and redraws at once; the unlock waits 0.05 seconds in EndInput.
		Timer.StartTimer(gameObject, 0.05f, EndInput, false);
	}

	protected void OnInputStopped(InputMapper.StoppedEventData data)
	{
		InputPopup.SetActive(false);
		UIController.Instance.ShadeLayer.Hide(InputPopup);
		RefreshPage();

		Timer.StartTimer(gameObject, 0.05f, EndInput, false);
	}

	private void EndInput()
	{
		// Leaves the options locked while a message popup is open; ConfirmInputIssue then unlocks
		// them.
		if ( !PopupController.Instance.IsOpen )
		{
			BaseOptions.SetLocked(false);
		}
	}

	protected void OnConflictFound(InputMapper.ConflictFoundEventData data)
	{
		ElementAssignmentInfo assignment = data.assignment;

		foreach ( var conflictInfo in data.conflicts )
		{
			foreach ( var pair in AssignableInputPairs )
			{
				// If the new binding and a conflicting binding belong to a declared pair, in
				// either order, both keep the key and no further checks run.
				if ( conflictInfo.action.name == InputController.GetActionMapping(pair.Input1) && assignment.action.name == InputController.GetActionMapping(pair.Input2)
						|| assignment.action.name == InputController.GetActionMapping(pair.Input1) && conflictInfo.action.name == InputController.GetActionMapping(pair.Input2) )
				{
					data.responseCallback(InputMapper.ConflictResponse.Add);
					return;
				}
			}

			// Falls back to Confirm when no input owns the conflicting binding within its shown
			// axis range.
			EInputType conflictedInput = EInputType.Confirm;

			for ( int x = 0 ; x < Enum.GetValues(typeof(EInputType)).Length ; ++x )
			{
				if ( conflictInfo.action.name == InputController.GetActionMapping((EInputType)x)
						&& conflictInfo.elementMap.ShowInField(axisRanges[inputs.IndexOf((EInputType)x)]) )
				{
					conflictedInput = (EInputType)x;
					break;
				}
			}

			// Taking the key away would leave a protected input with no binding, so the whole
			// assignment is cancelled and a message explains why.
			if ( IsLastAssignedInput(inputs.IndexOf(conflictedInput)) && !CanLastInputBeUnasssigned(inputs.IndexOf(conflictedInput)) )
			{
				PopupController.Instance.ShowMessage(Utils.LOCA("Input Issue", ELoca.UI),
					string.Format(Utils.LOCA("Cannot unassign last input entry for {0}", ELoca.UI), optionNames[inputs.IndexOf(conflictedInput)]),
					ConfirmInputIssue);

				data.responseCallback(InputMapper.ConflictResponse.Cancel);
				return;
			}
		}

		// With no pair match and no protected input affected, the conflicting bindings are
		// replaced by the new one.
		data.responseCallback(InputMapper.ConflictResponse.Replace);
	}

	private bool CanModifyOptions()
	{
		return BaseOptions.InputEnabled && BaseOptions.IsSelecting;
	}

	private bool IsCurrentOptionAValue()
	{
		return isValue.Count > 0 && isValue[GetCurrentOptionIndex()];
	}

	private void UnassignKey()
	{
		// Same row and list to slot mapping as in OnOptionsSelected; an empty slot (-1) does
		// nothing.
		int index = BaseOptions.CurrentIndex * 4 + BaseOptions.CurrentListIndex;
		int inputIndex = index / 2;

		if ( mapIDs[index] >= 0 )
		{
			// The binding is removed if the input may lose its last binding or still has another
			// one.
			if ( CanLastInputBeUnasssigned(inputIndex) || !IsLastAssignedInput(inputIndex) )
			{
				ControllerMap.DeleteElementMap(mapIDs[index]);
				RefreshPage();
			}
			else
			{
				PopupController.Instance.ShowMessage(Utils.LOCA("Input Issue", ELoca.UI),
					string.Format(Utils.LOCA("Cannot unassign last input entry for {0}", ELoca.UI), optionNames[inputIndex]),
					ConfirmInputIssue);

				// Options stay locked until the message is confirmed through ConfirmInputIssue.
				BaseOptions.SetLocked(true);
			}
		}
	}

	/// <summary>
	/// Applies the same focus and value-row checks as Update before stepping the value.
	/// </summary>
	public void TryChangeCurrentValue(bool bDecrement)
	{
		if ( CanModifyOptions() && IsCurrentOptionAValue() )
		{
			ChangeCurrentValue(bDecrement ? -1 : 1);
		}
	}

	public void TryUnassignKey()
	{
		if ( CanModifyOptions() && GetCurrentCategory() == ECategory.Input )
		{
			UnassignKey();
		}
	}

	private void DeferRefreshPage(int numFrames)
	{
		StartCoroutine(Coroutine_DeferPageRefresh(numFrames));
	}

	IEnumerator Coroutine_DeferPageRefresh(int numFramesToDefer)
	{
		int numFramesDeferred = 0;
		// Yields one frame per loop, so with 2 the refresh runs two frames later; with 0 it runs
		// at once, inside StartCoroutine.
		while ( numFramesDeferred < numFramesToDefer )
		{
			++numFramesDeferred;
			yield return null;
		}

		RefreshPage();
	}

	private void OnLanguageChanged()
	{
		// Localize UI
		Localizer[] localizers = UIController.Instance.GetComponentsInChildren<Localizer>(true);

		foreach ( Localizer itm in localizers )
		{
			itm.Localize();
		}

		// MainMenu is used only when the menu was opened from the main menu.
		if ( !ingameMenu )
		{
			// Localize main menu (only if open from main menu)
			localizers = MainMenu.GetComponentsInChildren<Localizer>(true);

			foreach ( Localizer itm in localizers )
			{
				itm.Localize();
			}

			// Localize save game menu
			localizers = MainMenu.SaveGameMenu.GetComponentsInChildren<Localizer>(true);

			foreach ( Localizer itm in localizers )
			{
				itm.Localize();
			}
		}
	}

	/// <summary>
	/// Holds the values that Undo restores: clones of the options and video data, so later edits to
	/// the live objects do not change it, and the keyboard map as XML.
	/// </summary>
	private class OptionsSnapshot
	{
		public readonly OptionsSaveGameData optionsSaveGameData;
		public readonly VideoOptionsSaveGameData videoOptionsSaveGameData;
		public readonly ControllerMap controllerMap;
		public readonly string keyboardMapXML;

		public OptionsSnapshot(OptionsManager manager, Player player)
		{
			optionsSaveGameData = manager.OptionsData.Clone() as OptionsSaveGameData;
			videoOptionsSaveGameData = manager.VideoOptionsData.Clone() as VideoOptionsSaveGameData;

			PlayerSaveData p = player.GetSaveData(true);
			// Serializes the first keyboard map in player 0's save data; Undo rebuilds the
			// keyboard map from this string.
			keyboardMapXML = p.keyboardMapSaveData[0].map.ToXmlString();
		}
	}
}
