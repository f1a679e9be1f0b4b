/*
 * Lets the player pick a shift for a monster when a shift stone is used, or flip between Light and
 * Dark when any other stone type is used. Open fills the views by setting monster.Shift to each
 * candidate in turn and recalculating base stats before each SetMonster call, then resets the
 * shift. Choosing an option locks the MenuList and asks for confirmation. ConfirmShift stores
 * shiftType and animSprite and schedules three timed steps: the element effect at 1.5, the real
 * shift at 3.75 and the completion popup at 6.5. When the menu closes or is cancelled, control
 * goes back to the monster selector if its list is still selecting, otherwise to the inventory.
 */
using UnityEngine;

public class MonsterShiftMenu : MonoBehaviour
{	
	/* Components */
	public MonsterShiftView NormalView;
	public MonsterShiftView LightView;
	public MonsterShiftView DarkView;
	public MenuList MenuList = null;
	public SkillTooltip Tooltip;
	public tk2dSprite DarkArrow;
	public tk2dSprite LightArrow;
	public tk2dTextMesh Caption;
	public tk2dTextMesh DarkCaption;
	public tk2dTextMesh LightCaption;
	public tk2dSprite SwitchArrow;
	public Vector3 ShiftTransformOffset;
	public Vector3 DarkSwitchTransformOffset;
	public Vector3 LightSwitchTransformOffset;
	public GameObject LightShiftAnim;
	public GameObject DarkShiftAnim;
	public Vector3 SwitchViewOffsets;

	/* Members */
	protected Monster monster = null;
	/// <summary>
	/// Set by Open. Open treats every value other than ShiftStone as switch mode, while
	/// OnMenuItemSelected and ChangeShift test for SwitchStone specifically.
	/// </summary>
	protected ShiftStone.EStoneType stoneType;
	/// <summary>
	/// The sprite that ConfirmShift moves and tints. StartAnimElement later places the effect at
	/// this sprite's position.
	/// </summary>
	protected tk2dSprite animSprite;

	/// <summary>
	/// These positions are captured once in Awake. Each Open assigns from them, so the
	/// SwitchViewOffsets shift in switch mode does not build up across repeated opens.
	/// </summary>
	protected Vector3 LightViewOriginPos;
	protected Vector3 DarkViewOriginPos;

	/// <summary>
	/// The target shift, taken from the selected item in ConfirmShift. The delayed callbacks read
	/// it after the menu has closed.
	/// </summary>
	protected EShift shiftType;

	private void Awake()
	{
		LightViewOriginPos = LightView.transform.localPosition;
		DarkViewOriginPos = DarkView.transform.localPosition;
	}

	private void Start()
	{
		// Light is added first and Dark second, so list index 0 is Light and index 1 is Dark.
		// SelectList in Open relies on this order.
		MenuList.AddMenuItem(LightView.MenuItem);
		MenuList.AddMenuItem(DarkView.MenuItem);

		MenuList.OnItemSelected = OnMenuItemSelected;
		MenuList.OnItemHovered = OnMenuItemHovered;
		MenuList.OnSelectionCancelled = OnSelectionCancelled;

		MenuList.SelectionView.UseRecursiveColorTween = false;
		MenuList.SelectionView.GlowingColor = new Color(0.6f, 0.6f, 0.6f);

		// The menu is wired up and then hidden until Open is called.
		gameObject.SetActive(false);
	}

	public void Open(Monster monster, ShiftStone shiftStone)
	{
		this.monster = monster;

		stoneType = shiftStone.StoneType;

		if (shiftStone.StoneType == ShiftStone.EStoneType.ShiftStone)
		{
			Caption.text = Utils.LOCA("Select Shift", ELoca.UI);

			SwitchArrow.gameObject.SetActive(false);
			DarkArrow.gameObject.SetActive(true);
			LightArrow.gameObject.SetActive(true);

			NormalView.gameObject.SetActive(true);
			NormalView.SetVisible(true, true);
			DarkView.SetVisible(true, true);
			LightView.SetVisible(true, true);

			LightView.transform.localPosition = LightViewOriginPos;
			DarkView.transform.localPosition = DarkViewOriginPos;

			// NormalView is filled before the shift is changed, so it shows the monster's current
			// stats.
			NormalView.SetMonster(monster);

			monster.Shift = EShift.Light;
			monster.CalculateBaseStats();

			LightView.MonsterVisuals.ShiftOverride = EShift.Light;
			LightView.SetMonster(monster);

			monster.Shift = EShift.Dark;
			monster.CalculateBaseStats();

			DarkView.MonsterVisuals.ShiftOverride = EShift.Dark;
			DarkView.SetMonster(monster);

			// Stats are recalculated after the reset to Normal, so the monster's base stats match
			// its Normal shift again.
			monster.Shift = EShift.Normal;
			monster.CalculateBaseStats();

			MenuList.Open();
		}
		else
		{
			Caption.text = Utils.LOCA("Switch Shift?", ELoca.UI);

			SwitchArrow.gameObject.SetActive(true);
			DarkArrow.gameObject.SetActive(false);
			LightArrow.gameObject.SetActive(false);

			NormalView.gameObject.SetActive(false);
			DarkView.SetVisible(true, true);
			LightView.SetVisible(true, true);

			LightView.transform.localPosition = LightViewOriginPos + SwitchViewOffsets;
			DarkView.transform.localPosition = DarkViewOriginPos + SwitchViewOffsets;

			// The view that matches the current shift is drawn as Normal. For example, a Light
			// monster gets Normal on LightView and Dark on DarkView.
			LightView.MonsterVisuals.ShiftOverride = monster.Shift == EShift.Light ? EShift.Normal : EShift.Light;
			DarkView.MonsterVisuals.ShiftOverride = monster.Shift == EShift.Dark ? EShift.Normal : EShift.Dark;

			// Mirrors the arrow: x scale is 1 for a Light monster and -1 otherwise.
			SwitchArrow.transform.localScale = new Vector3(monster.Shift == EShift.Light ? 1 : -1, 1.0f, 1.0f);

			// The original shift is saved so it can be restored after each candidate shift is
			// previewed, leaving the stats unchanged.
			EShift originalShift = monster.Shift;

			monster.Shift = EShift.Light;
			monster.CalculateBaseStats();
			LightView.SetMonster(monster);
			monster.Shift = EShift.Dark;
			monster.CalculateBaseStats();
			DarkView.SetMonster(monster);

			monster.Shift = originalShift;
			monster.CalculateBaseStats();

			MenuList.Open();
			// Preselects the opposite shift. A Light monster starts on index 1 (Dark); any other
			// starts on index 0 (Light).
			MenuList.SelectList(monster.Shift == EShift.Light ? 1 : 0);
		}
	}

	/*
	 * -- PRIVATE METHODS --
	 */
	private void Close()
	{
		MenuList.Close();
		Tooltip.Close();
		// The three views' visuals are disabled in CloseFinished after a 0.1 delay, not at once.
		Timer.StartTimer(gameObject, 0.1f, CloseFinished);
	}

	protected void CloseFinished()
	{
		NormalView.MonsterVisuals.Disable();
		DarkView.MonsterVisuals.Disable();
		LightView.MonsterVisuals.Disable();
	}

	private void OnMenuItemSelected(MenuListItem menuItem)
	{
		if (stoneType == ShiftStone.EStoneType.SwitchStone)
		{
			// Picking the option that matches the current shift is treated as a cancel. For
			// example, a Dark monster picking Dark gives false == false, which is true, so the
			// menu cancels.
			if((monster.Shift == EShift.Light) == (menuItem == LightView.MenuItem))
			{
				OnSelectionCancelled();
			}
			else
			{
				// The list stays locked while the popup is open. CancelShift unlocks it;
				// ConfirmShift closes the list instead.
				MenuList.SetLocked(true);
				string text = monster.Shift == EShift.Light ? Utils.LOCA("Switch Shift to Dark?", ELoca.UI) : Utils.LOCA("Switch Shift to Light?", ELoca.UI);
				PopupController.Instance.ShowRequest(Utils.LOCA("Confirmation", ELoca.UI), text, ConfirmShift, CancelShift);
			}
		}
		else
		{
			MenuList.SetLocked(true);
			string text = menuItem == LightView.MenuItem ? Utils.LOCA("Shift to Light?", ELoca.UI) : Utils.LOCA("Shift to Dark?", ELoca.UI);
			PopupController.Instance.ShowRequest(Utils.LOCA("Confirmation", ELoca.UI), text, ConfirmShift, CancelShift);
		}
	}

	private void ConfirmShift()
	{
		// Reads the list's current selection rather than the item that was clicked. The lock set
		// at selection time keeps the two the same.
		shiftType = MenuList.CurrentSelected == LightView.MenuItem ? EShift.Light : EShift.Dark;

		MenuList.Close(false);
		LightArrow.gameObject.SetActive(false);
		DarkArrow.gameObject.SetActive(false);

		if (stoneType == ShiftStone.EStoneType.ShiftStone)
		{
			NormalView.SetVisible(false, false);
			LightView.SetVisible(false, true);
			DarkView.SetVisible(false, true);

			// In shift-stone mode the NormalView sprite is the one that moves and flashes.
			animSprite = NormalView.MonsterSprite;
			PositionTween.StartTween(animSprite.gameObject, animSprite.transform.localPosition, animSprite.transform.localPosition + ShiftTransformOffset, 1.0f, PositionTween.Type.Decelerated, 0.5f);
			ColorTween.StartTween(animSprite.gameObject, GameDefines.Gray, GameDefines.White, 1.5f, ColorTween.Type.Linear, 2.0f);
			ColorTween.QueueTween(animSprite.gameObject, GameDefines.White, GameDefines.Gray, 1.0f, ColorTween.Type.Linear, 1.0f);

			Timer.StartTimer(gameObject, 1.5f, StartAnimElement);
			// The real shift happens in the middle of the animation, between the element effect
			// and the completion popup.
			Timer.StartTimer(gameObject, 3.75f, ChangeShift);
			Timer.StartTimer(gameObject, 6.5f, FinishShiftAnimation);
		}
		else
		{
			// In switch mode only the target view's fade includes its monster. The other view's
			// sprite keeps its tweens, because it is the one being animated.
			LightView.SetVisible(false, shiftType == EShift.Light);
			DarkView.SetVisible(false, shiftType == EShift.Dark);

			SwitchArrow.gameObject.SetActive(false);
			// The animated sprite is the one showing the current shift. Choosing Light animates
			// DarkView's sprite, but the offset is chosen by the target shift.
			animSprite = shiftType == EShift.Light ? DarkView.MonsterSprite : LightView.MonsterSprite;

			Vector3 offset = shiftType == EShift.Light ? LightSwitchTransformOffset : DarkSwitchTransformOffset;
			PositionTween.StartTween(animSprite.gameObject, animSprite.transform.localPosition, animSprite.transform.localPosition + offset, 1.0f, PositionTween.Type.Decelerated, 0.5f);
			ColorTween.StartTween(animSprite.gameObject, GameDefines.Gray, GameDefines.White, 1.5f, ColorTween.Type.Linear, 2.0f);
			ColorTween.QueueTween(animSprite.gameObject, GameDefines.White, GameDefines.Gray, 1.0f, ColorTween.Type.Linear, 1.0f);

			Timer.StartTimer(gameObject, 1.5f, StartAnimElement);
			Timer.StartTimer(gameObject, 3.75f, ChangeShift);
			Timer.StartTimer(gameObject, 6.5f, FinishShiftAnimation);
		}
	}

	private void StartAnimElement()
	{
		// The effect is placed at the animated sprite's world position plus the monster's center
		// offset.
		AnimElement.PlayAnimElement(shiftType == EShift.Light ? LightShiftAnim : DarkShiftAnim, animSprite.transform.position + monster.GetCenterOffset());
	}

	private void ChangeShift()
	{
		monster.SetShift(shiftType);
		
		if(stoneType == ShiftStone.EStoneType.SwitchStone)
		{
			if(shiftType == EShift.Light)
			{
				// After the shift, the animated view's sprite is set again to its own sprite id.
				// Going to Light re-sets DarkView's sprite, and going to Dark re-sets LightView's.
				DarkView.MonsterSprite.SetSprite(DarkView.MonsterSprite.spriteId);
			}
			else
			{
				LightView.MonsterSprite.SetSprite(LightView.MonsterSprite.spriteId);
			}
		}
	}

	private void FinishShiftAnimation()
	{
		SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);

		if(shiftType == EShift.Light)
		{
			PopupController.Instance.ShowMessage(Utils.LOCA("Shifting Complete", ELoca.UI), string.Format(Utils.LOCA("{0} has successfully light-shifted!", ELoca.UI), monster.GetName()), ConfirmFinishShifting);
		}
		else
		{
			PopupController.Instance.ShowMessage(Utils.LOCA("Shifting Complete", ELoca.UI), string.Format(Utils.LOCA("{0} has successfully dark-shifted!", ELoca.UI), monster.GetName()), ConfirmFinishShifting);
		}

		// The achievement hook runs after the popup is requested, once per completed shift.
		AchievementsManager.Instance.OnMonsterShifted();
	}

	private void ConfirmFinishShifting()
	{
		Close();
		// Current stats are recalculated only after the shift has been applied and the menu
		// closed.
		monster.CalculateCurrentStats();

		// Whichever menu opened this one (monster selector or inventory) finalises the consumable
		// use.
		if(IngameMenuController.Instance.MonsterSelector.MenuList.IsSelecting)
		{
			IngameMenuController.Instance.MonsterSelector.ConfirmUseConsumable();
		}
		else
		{
			IngameMenuController.Instance.Inventory.ConfirmUseConsumable();
		}
	}

	private void CancelShift()
	{
		MenuList.SetLocked(false);
	}

	private void OnMenuItemHovered(MenuListItem menuItem)
	{
		// Any item other than LightView is treated as Dark. If the matching skill is null, the
		// tooltip is left as it was.
		if (menuItem == LightView.MenuItem)
		{
			if (monster.SkillManager.LightSkill != null)
			{
				Tooltip.Open(monster.SkillManager.LightSkill.GetComponent<BaseSkill>(), monster);
			}
		}
		else if (monster.SkillManager.DarkSkill != null)
		{
			Tooltip.Open(monster.SkillManager.DarkSkill.GetComponent<BaseSkill>(), monster);
		}

		// In switch mode the direction arrows stay hidden and only SwitchArrow is used.
		if (stoneType == ShiftStone.EStoneType.ShiftStone)
		{
			LightArrow.gameObject.SetActive(menuItem == LightView.MenuItem);
			DarkArrow.gameObject.SetActive(menuItem == DarkView.MenuItem);
		}
	}

	private void OnSelectionCancelled()
	{
		Close();

		if(IngameMenuController.Instance.MonsterSelector.MenuList.IsSelecting)
		{
			IngameMenuController.Instance.MonsterSelector.CancelUseConsumable();
		}
		else
		{
			// When the monster selector is not selecting, the inventory handles the return instead
			// of the selector cancelling the consumable.
			IngameMenuController.Instance.Inventory.ReturnFromSubmenu();
		}
	}
}
