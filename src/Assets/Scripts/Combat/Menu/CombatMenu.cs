using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UI class for the combat menu (without the level selection)
/// </summary>
public class CombatMenu : MonoBehaviour
{
	/// <summary>
	/// Number of columns in the combat menu
	/// </summary>
	public const int MENU_COLUMNS = 3;

	/// <summary>
	/// Monster portraits
	/// </summary>
	[SerializeField] private MonsterPortrait[] monsterPortraits = default(MonsterPortrait[]);

	/// <summary>
	/// Mana bars
	/// </summary>
	[SerializeField] private ManaBar[] manaBars = default(ManaBar[]);

	/// <summary>
	/// The only active menu list
	/// </summary>
	public MenuList MenuList;

	/// <summary>
	/// Button for the menu selection
	/// </summary>
	public GameObject LevelSelectButton;

	[SerializeField]
	public GameObject RearangeButton = null;

	/// <summary>
	/// The monster whose actions are shown currently
	/// </summary>
	private Monster currentMonster;

	/// <summary>
	/// The menu header
	/// </summary>
	[SerializeField] private tk2dTiledSprite header = default(tk2dTiledSprite);

	/// <summary>
	/// A decorative border around the background
	/// </summary>
	[SerializeField] private tk2dSlicedSprite border = default(tk2dSlicedSprite);

	/// <summary>
	/// Size of the border around the mob
	/// </summary>
	[SerializeField] private float BorderSize = 2;

	/// <summary>
	/// Space between portraits and menu items
	/// </summary>
	[SerializeField] private float HeaderMenuItemsSpacing = 2;

	/// <summary>
	/// Visual background
	/// </summary>
	private tk2dSlicedSprite background;

	/// <summary>
	/// Gets or sets the selected skill which should be switched.
	/// </summary>
	/// <value>The selected skill.</value>
	public MenuListItem SelectedSwitchAction { get; set; }


	/// <summary>
	/// Gets the visual background
	/// </summary>
	private void Awake()
	{
		// Hover and cancel are hooked once here and stay in place across every ShowActions and
		// Close cycle.
		background = GetComponent<tk2dSlicedSprite>();

		// Hook menu item events
		MenuList.OnItemHovered = OnItemHovered;
		MenuList.OnSelectionCancelled = OnSelectionCancelled;
	}


	/// <summary>
	/// Initialize component
	/// </summary>
	protected void Start()
	{
		// Hidden after startup. CombatUIController activates the object in Awake so this
		// component's Awake runs first.
		gameObject.SetActive(false);
	}


	/// <summary>
	/// Check for reposition action input
	/// </summary>
	protected void Update()
	{
		// The keyboard path also requires the rearrange button to be visible. OnItemHovered shows
		// it only for non-default actions.
		if (MenuList.IsSelecting && MenuList.InputEnabled && this.RearangeButton.activeSelf && InputController.Instance.GetKeyDown(EInputType.Map))
		{
			SwitchPressed();
		}
	}


	/// <summary>
	/// When the player clicks on the switch button in the UI
	/// </summary>
	public void TrySwitchAction()
	{
		// The UI button path checks only the list state.
		if (MenuList.IsSelecting && MenuList.InputEnabled)
		{
			SwitchPressed();
		}
	}


	/// <summary>
	/// Called when the player use the switch action button (keyboard or Ui)
	/// </summary>
	private void SwitchPressed()
	{
		// Switching takes two presses. The first marks the current item as the source and shows
		// its arrow. The second swaps the source with the current item.
		if (SelectedSwitchAction == null)
		{
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);

			// Enable switch arrow
			MenuList.CurrentSelected.GetComponent<CombatMenuItem>().SwitchArrow.gameObject.SetActive(true);

			SelectedSwitchAction = MenuList.CurrentSelected;
		}
		else
		{
			SwitchAction((BaseAction)MenuList.CurrentSelected.Displayable);
		}
	}


	/// <summary>
	/// Switch an action at a given position to a new position
	/// </summary>
	/// <param name="action">The selected skill</param>
	public void SwitchAction(BaseAction action)
	{
		// Don't switch default actions
		action = CombatController.Instance.CurrentMonster.SkillManager.GetHighestAvailableSkill(action);

		// Disable switching arrow
		SelectedSwitchAction.GetComponent<CombatMenuItem>().SwitchArrow.gameObject.SetActive(false);

		// The menu shows GetCastableAction results, not entries of Actions. Both ends therefore go
		// through GetHighestAvailableSkill before the IndexOf lookups below.
		BaseAction oldPosAction = CombatController.Instance.CurrentMonster.SkillManager.GetHighestAvailableSkill((BaseAction)SelectedSwitchAction.Displayable);

		// Only switch if you have a different skill selected or no unowend skill is selected and not a default action
		if (action.IsDefaultAction || action == oldPosAction)
		{
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuCancel);
		}
		else
		{
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);

			// Both actions must be in Actions. IndexOf returns -1 otherwise, and the assignments
			// would throw.
			int fromPos = currentMonster.SkillManager.Actions.IndexOf(oldPosAction);
			int toPos = currentMonster.SkillManager.Actions.IndexOf(action);
			currentMonster.SkillManager.Actions[fromPos] = action;
			currentMonster.SkillManager.Actions[toPos] = oldPosAction;

			// Reshow actions
			ShowActions(currentMonster);
		}

		// Cleared on every path, so the next press starts a new switch.
		SelectedSwitchAction = null;
	}


	/// <summary>
	/// Sets a value indicating whether the action is being selected
	/// </summary>
	/// <param name="isSelecting">Is selecting an action</param>
	public void SetSelectingAction(bool isSelecting)
	{
		// Show pulsing border to the border of the UI when selecting
		if (isSelecting)
		{
			ColorTween.StartTween(border.gameObject, new Color(0.4f, 0.4f, 0.4f), new Color(0.8f, 0.8f, 0.8f), 2, ColorTween.Type.PulseEndless);
		}
		else
		{
			ColorTween.EndTween(border.gameObject);
		}
	}


	/// <summary>
	/// Show the color menu on screen
	/// </summary>
	/// <param name="monster">The monster.</param>
	public void ShowActions(Monster monster)
	{
		SelectedSwitchAction = null;
		gameObject.SetActive(true);
		currentMonster = monster;

		// Reset background, so the menus are in the corrects possitions
		background.dimensions = new Vector2(background.dimensions.x, BorderSize);

		// Clear menu list
		MenuList.Clear();

		// Check for revive
		GameObject defaultReplacement = monster.SkillManager.GetDefaultAttackReplacement();

		// Add default actions (first row of menu)
		int actionIndex = 0;
		// The first row holds at most MaxItemsPerList default actions. actionIndex counts only
		// those actually added.
		for (int i = 0; i < MenuList.MaxItemsPerList; i++)
		{
			if (i >= GameController.Instance.Combat.DefaultActions.Count)
			{
				break;
			}

			// Skip forfeit action if forfeiting isn't allowed
			if (i == (int)ECompactCombatActions.Forfeit && !CombatController.Instance.CurrentEncounter.CanForfeit)
			{
				// A skipped Forfeit does not advance actionIndex. The padding loop below fills the
				// gap.
				continue;
			}

			actionIndex++;
			BaseAction action = GameController.Instance.Combat.DefaultActions[i].GetComponent<BaseAction>();

			// Special attack
			if (i == (int)ECompactCombatActions.Attack && defaultReplacement != null)
			{
				action = defaultReplacement.GetComponent<BaseAction>();
			}

			MenuListItem item = MenuList.AddDisplayable(action);
			item.GetComponent<CombatMenuItem>().SetAction(action, true, monster);

			if (i == (int)ECompactCombatActions.Retreat)
			{
				// Disable retreat option without backup monsters
				item.SetDisabled(CombatController.Instance.BackupPlayerMonsters.Count == 0);
			}
		}

		// Fill empty default action slots (for empty revive slot)
		for (int i = actionIndex; i < MenuList.MaxItemsPerList; i++)
		{
			MenuList.AddDisplayable(null);
		}

		// Add learned actions (second row of menu)
		for (int i = 0; i < monster.SkillManager.Actions.Count; i++)
		{
			BaseAction nextAction = monster.SkillManager.Actions[i].GetCastableAction(monster);

			MenuListItem item = MenuList.AddDisplayable(nextAction);
			// A castable variant that differs from the stored action counts as not highest, so its
			// level icon is shown.
			item.GetComponent<CombatMenuItem>().SetAction(nextAction, nextAction == monster.SkillManager.Actions[i], monster);
			item.SetDisabled(!nextAction.CanUseAction(monster));
		}

		// Recalculate menu sizes
		int maxItemsPerColumn = Mathf.Min(MenuList.MaxItemsPerList, monster.SkillManager.Actions.Count);
		// Column height is the taller of the two rows. With MaxItemsPerList 4, 2 learned actions
		// and 3 defaults, this gives max(min(4, 2), 3) = 3.
		maxItemsPerColumn = Mathf.Max(maxItemsPerColumn, actionIndex);
		float menuWidth = MenuList.TotalSize.x + BorderSize;
		// With 3 rows of height 20, BorderSize 2, spacing 2 and header 16, the height is 60 + 2 +
		// 2 + 16 = 80.
		float menuHeight =
			maxItemsPerColumn * MenuList.MenuListItemPrefab.ShrinkedItemSize.y +
			BorderSize +
			HeaderMenuItemsSpacing +
			header.dimensions.y;

		// Adjust menu size
		background.dimensions = new Vector2(menuWidth, menuHeight);

		// Move border to same position than background
		border.dimensions = background.dimensions;

		// Center header and adjust its width
		header.transform.localPosition = new Vector3(0, (background.dimensions.y - header.dimensions.y - BorderSize) / 2, -0.1f);
		// Same 3-unit inset per side as the item menu header.
		header.dimensions = new Vector2(menuWidth - 2 * 3, header.dimensions.y);

		// Set Portraits and mana bars
		for (int col = 0; col < MENU_COLUMNS; col++)
		{
			List<Monster> monsters = GameController.Instance.Combat.PlayerMonsters;
			if (col < monsters.Count)
			{
				float posX = 0;
				// With Direction 1 the order is reversed, so column 0 shows the last monster.
				int monsterIndex = GameController.Instance.Combat.Direction == 1 ? monsters.Count - 1 - col : col;
				Monster monsterOnPos = monsters[monsterIndex];

				// Adjust x-portait pos with anchor withint he mob
				if (monsters.Count == 3)
				{
					// Three monsters sit at -60, 0 and 60. Two sit at -30 and 30. A single monster
					// stays at 0.
					posX = -60 + col * 60;
				}
				else if (monsters.Count == 2)
				{
					posX = -30 + col * 60;
				}

				// Portraits
				monsterPortraits[col].gameObject.SetActive(true);
				monsterPortraits[col].SetSelected(monsterOnPos == currentMonster);
				monsterPortraits[col].SetMonster(monsterOnPos);
				monsterPortraits[col].transform.localPosition = new Vector3(posX, monsterPortraits[col].transform.localPosition.y, -0.1f);

				// Mana Bars
				manaBars[col].gameObject.SetActive(true);
				manaBars[col].SetMonster(monsterOnPos);
				manaBars[col].transform.localPosition = new Vector3(posX, manaBars[col].transform.localPosition.y, -0.1f);
				manaBars[col].SetSelected(monsterOnPos == currentMonster);
			}
			else
			{
				// Columns without a monster are hidden.
				manaBars[col].gameObject.SetActive(false);
				monsterPortraits[col].gameObject.SetActive(false);
			}
		}

		// Set border
		SetSelectingAction(true);

		// Set list default index (attack if learned action exists, else defense)
		MenuList.DefaultListIndex = monster.SkillManager.Actions.Count > 0 ? 1 : 0;

		// Fix item position for icons and levels icon
		float firstItemYOffset = -(MenuList.MaxItemsPerList - maxItemsPerColumn) * MenuList.MenuListItemPrefab.ExpandedItemSize.y / 2;

		// Move menu accordingly
		MenuList.RootElement.transform.localPosition = new Vector3(0, -(HeaderMenuItemsSpacing + header.dimensions.y) / 2 + firstItemYOffset, 0);

		// Start selection
		MenuList.Open();

		// Both side buttons sit 20 units past the right edge of the background.
		LevelSelectButton.transform.localPosition = Utils.VectorChangeX(LevelSelectButton.transform.localPosition, background.dimensions.x / 2 + 20);
		RearangeButton.transform.localPosition = Utils.VectorChangeX(RearangeButton.transform.localPosition, background.dimensions.x / 2 + 20);

		UIController.Instance.BuffInfoOverlay.SetMonsterInfoAvailable();
	}


	/// <summary>
	/// Getting the not displayed monster at a position relative to the current monster
	/// </summary>
	/// <returns>The monster.</returns>
	/// <param name="pos">Position relative to the current monster: -1 left, 0 current, 1 right.</param>
	private Monster GetMonsterByHeaderPosition(int pos)
	{
		List<Monster> monsters = GameController.Instance.Combat.PlayerMonsters;
		// With a single monster, only the current position resolves.
		if (monsters.Count == 1 && pos != 0)
		{
			return null;
		}

		// C# % keeps the sign of the dividend, so negatives are wrapped below. For example, with 3
		// monsters, current index 0, pos 1 and Direction 1, (0 - 1) % 3 = -1, which wraps to 2.
		int index = (monsters.IndexOf(currentMonster) - pos * GameController.Instance.Combat.Direction) % monsters.Count;
		if (index < 0)
		{
			index += monsters.Count;
		}

		return monsters[index];
	}


	/// <summary>
	/// Hide the menu
	/// </summary>
	public void Close()
	{
		SelectedSwitchAction = null;
		MenuList.Close();

		// Hide tooltip
		UIController.Instance.CombatUI.Tooltip.Close();

		// Refresh damage previews
		foreach (Monster monster in CombatController.Instance.Enemies)
		{
			monster.HealthBar.ClearPreview();
		}

		UIController.Instance.BuffInfoOverlay.SetMonsterInfoUnavailable();
	}


	/// <summary>
	/// When an action within the combat menu is hovered
	/// </summary>
	/// <param name="item">The hovered item.</param>
	public void OnItemHovered(MenuListItem item)
	{
		BaseAction action = (BaseAction)item.Displayable;
		UIController.Instance.CombatUI.Tooltip.Open(action, GameController.Instance.Combat.CurrentMonster);

		// Show level select
		LevelSelectButton.gameObject.SetActive(ActionHasMultipleLevels(action));

		// Show rearange selection
		this.RearangeButton.gameObject.SetActive(!action.IsDefaultAction);

		// Only the current monster's mana bar previews the hovered action's cost.
		for (int i = 0; i < MENU_COLUMNS; i++)
		{
			// Preview manaBar
			if (manaBars[i].Monster == currentMonster)
			{
				manaBars[i].UpdateMana(action);
			}
		}

		// Preview action (for any monster out there)
		CombatController.Instance.PreviewAction(action);
	}


	/// <summary>
	/// When no action is selected
	/// </summary>
	private void OnSelectionCancelled()
	{
		// Turn off drag & drop
		if (SelectedSwitchAction != null)
		{
			// Disable switching arrow
			SelectedSwitchAction.GetComponent<CombatMenuItem>().SwitchArrow.gameObject.SetActive(false);
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuCancel);

			SelectedSwitchAction = null;
		}
	}


	/// <summary>
	/// Determines if an action has multiple levels (based on button visibility)
	/// </summary>
	/// <returns><c>true</c> if this instance has multiple levels the specified action; otherwise, <c>false</c>.</returns>
	/// <param name="action">The action.</param>
	public bool ActionHasMultipleLevels(BaseAction action)
	{
		// Level 0 and default actions don't have a level
		if (CombatController.Instance.DefaultActions.Contains(action.gameObject))
		{
			return false;
		}

		// And obviously, upgraded actions have a level anyway
		if (action.ParentAction != null)
		{
			return true;
		}

		// Also check if current action is the currently highest action (not a thing for default actions)
		if (!currentMonster.SkillManager.Actions.Contains(action))
		{
			return true;
		}

		return false;
	}
} // end of CombatMenu
