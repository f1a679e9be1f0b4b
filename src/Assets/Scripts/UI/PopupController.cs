/*
 * Drives a single modal popup that shows plain messages, yes/no requests, received items, reward
 * lists and a hatch or evolve sequence. Each Show method fills the texts, picks which menu list
 * and which monster sprites are visible, lays the boxes out as offsets from sizes captured in
 * Awake, stores the callbacks and then calls Open. A three-state machine tracks Closed, Opening
 * and Open, and Opening times out into Open after 0.2 seconds. Close clears every stored callback
 * and monster reference, so the close paths copy the callback first and invoke it after Close,
 * which lets a callback open a new popup. While no menu is active, Update closes the popup on the
 * continue input.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupController : MonoBehaviour {
	public tk2dTextMesh Header;
	public tk2dTextMesh Description;
	public tk2dTextMesh ItemRarity;

	public tk2dSlicedSprite OuterBox;
	public tk2dSlicedSprite InnerBox;
	public tk2dTiledSprite HeaderBox;

	public ItemTooltip ItemTooltip;
	
	public MenuList MenuList;
	public MenuListItem ConfirmButton;
	public MenuListItem CancelButton;

	public tk2dSprite Egg;
	public tk2dSprite Monster;
	public tk2dSprite FromMonster;
	public tk2dSpriteAnimator MonsterAnimator;
	public tk2dSpriteAnimator FromMonsterAnimator;
	
	public Vector2 HatchRequestBoxSize;
	public Vector2 MinBoxSize;
	public GameObject EggBreaksParticleEffect;

	public MenuList ItemMenuList;
	
	protected UIOpeningAnim openingAnim;
	
	/// <summary>
	/// Runs when the popup is confirmed. For a hatch or evolve it first holds OnConfirmHatching or
	/// OnConfirmEvolving, and FinishHatching swaps in the caller's callback.
	/// </summary>
	protected PopupDelegate confirmDelegate;
	protected PopupDelegate declineDelegate;
	
	/// <summary>
	/// Captured once in Awake. Every layout change is computed from these, so showing popups of
	/// different kinds one after another does not stack offsets.
	/// </summary>
	protected Vector2 originalInnerBoxSize;
	protected Vector2 originalOuterBoxSize;
	protected Vector3 originalHeaderPosition;
	protected Vector3 originalMenuRootPosition;
	protected Vector3 originalItemMenuPosition;
	
	/// <summary>
	/// Opening counts as open, so the popup reports open while its opening animation is still
	/// running.
	/// </summary>
	public bool IsOpen {
		get { return state.IsState(States.Opening) || state.IsState(States.Open); }
	}
	
	protected bool isHatching;
	/// <summary>
	/// While this is non-null, confirming does not close the popup, which keeps it open through the
	/// hatch animation.
	/// </summary>
	protected PopupDelegate completeHatchingDelegate;
	protected int hatchingDotsCount;
	protected Monster hatchMonster;
	protected Monster evolveFromMonster;
	
	public enum States {
		Closed,
		Opening,
		Open
	}

	/// <summary>
	/// Index of the next ghost clone. It is reset to 0 before each burst of five and sets each
	/// clone's depth and starting scale.
	/// </summary>
	protected int cloneCount;
	
	/// <summary>
	/// When true, the continue-input shortcut in Update is off and the description sits 10 units
	/// higher to leave room for the buttons.
	/// </summary>
	protected bool isMenuActive;
	
	protected StateMachine<States> state;
	protected BaseItem displayedItem;
	protected int displayedVariation;
	protected Vector3 ItemRarityOriginPos;

	protected MonsterVisuals hatchMonsterVisuals;
	protected EShift shift;

	public static PopupController Instance {
		get { return UIController.Instance.PopupController; }
	}
	
	public delegate void PopupDelegate();

	/// <summary>
	/// Has no buttons, so it is closed by the continue input in Update, which runs confirmDelegate
	/// after Close.
	/// </summary>
	public void ShowMessage(string headline, string message, PopupDelegate confirmDelegate = null) {
		message = GameDefines.ReplaceTextHighlights(message, false);
		
		Header.text = headline;
		Description.text = message;
		ItemRarity.text = string.Empty;
		
		HideMenu();
		HideItemMenu();
		SetIsHatchOrEvolve(false, false);
		
		this.confirmDelegate = confirmDelegate;
		
		Open();
	}
	
	/// <summary>
	/// The caller's confirm callback is parked in completeHatchingDelegate. Confirming first plays
	/// the animation, and the callback becomes the confirm action only once FinishHatching shows
	/// the single OK button.
	/// </summary>
	public void ShowHatchRequest(string headline, string message, PopupDelegate confirmDelegate, PopupDelegate declineDelegate, Monster monster, EShift shift, Monster evolveFromMonster = null) {
		
		message = GameDefines.ReplaceTextHighlights(message, false);
		
		Header.text = headline;
		Description.text = message;
		this.shift = shift;

		if (evolveFromMonster == null) 
			this.confirmDelegate = OnConfirmHatching;
		else
			this.confirmDelegate = OnConfirmEvolving;
		
		this.declineDelegate = declineDelegate;
		this.completeHatchingDelegate = confirmDelegate;
		ItemRarity.text = string.Empty;
		
		UpdateMenu(true);
		HideItemMenu();
		// Hatch mode when there is no source monster and evolve mode otherwise. This also enlarges
		// the box and shows either Egg or FromMonster.
		SetIsHatchOrEvolve(evolveFromMonster == null, evolveFromMonster != null);
		
		
		// Set before EnableHatchedMonsterVisuals calls Init later in the sequence.
		hatchMonsterVisuals.ShiftOverride = shift;

		FromMonster.gameObject.SetActive(evolveFromMonster != null);
		if (evolveFromMonster != null) {
			FromMonster.Shift = shift;
			FromMonster.SetSprite(evolveFromMonster.GetComponent<tk2dClippedSprite>().Collection, evolveFromMonster.GetComponent<tk2dClippedSprite>().spriteId);
			
			FromMonsterAnimator.Library = evolveFromMonster.GetComponent<tk2dSpriteAnimator>().Library;
			FromMonsterAnimator.Play("idle");
			// Placed relative to the egg position, so the source monster and the result occupy the
			// egg's spot.
			FromMonster.transform.localPosition = Utils.GetUIMonsterPosition(Egg.transform.localPosition, evolveFromMonster);
			this.evolveFromMonster = evolveFromMonster;
		}
		
		Monster.Shift = shift;
		Monster.SetSprite(monster.GetComponent<tk2dClippedSprite>().Collection, monster.GetComponent<tk2dClippedSprite>().spriteId);

		MonsterAnimator.Library = monster.GetComponent<tk2dSpriteAnimator>().Library;
		MonsterAnimator.Play("idle");
		Monster.transform.localPosition = Utils.GetUIMonsterPosition(Egg.transform.localPosition, monster);

		hatchMonster = monster;

		// None gives BaseEgg, Light gives LightEgg, and any other shift gives DarkEgg.
		if (shift == EShift.None)
			Egg.SetSprite("BaseEgg");
		else if (shift == EShift.Light)
			Egg.SetSprite("LightEgg");
		else
			Egg.SetSprite("DarkEgg");

		Open();
	}

	public void ShowRequest(string headline, string message, PopupDelegate confirmDelegate, PopupDelegate declineDelegate = null, bool preselectNo = false) {
		message = GameDefines.ReplaceTextHighlights(message, false);

		Header.text = headline;
		Description.text = message;
		
		this.confirmDelegate = confirmDelegate;
		this.declineDelegate = declineDelegate;
		ItemRarity.text = string.Empty;

		UpdateMenu(true);
		HideItemMenu();
		SetIsHatchOrEvolve(false, false);
		
		Open();

		// Runs after Open, and UpdateMenu has already opened MenuList, so this replaces the
		// selection that opening made.
		if (preselectNo) 
			MenuList.SelectList(1, false);
	}

	public void ShowReceiveItem(BaseItem item, int quantity, bool isChest = false, PopupDelegate confirmDelegate = null, int itemVariation = 0) {
		string infoString = string.Empty;
		Header.text = Utils.LOCA("Treasure", ELoca.UI);
		
		string quantityString = string.Empty;
		// A quantity of 3 reads "3x <name>", while a quantity of 1 or less shows only the
		// highlighted name.
		if (quantity > 1) 
			quantityString += quantity.ToString() + "x ";
		quantityString += GameDefines.FormatTextAsHighlight(item.GetName());
		infoString = string.Format(Utils.LOCA("Obtained {0}", ELoca.UI), quantityString);
		
		this.confirmDelegate = confirmDelegate;
		
		Description.text = infoString;
		// Kept so that OnOpeningFinished can open the item tooltip once the opening animation
		// ends.
		displayedItem = item;
		displayedVariation = itemVariation;
		ItemRarity.text = string.Empty;

		HideMenu();
		HideItemMenu();
		SetIsHatchOrEvolve(false, false);	
		
		Open();
	}
	
	/// <summary>
	/// Lists the rewards in ItemMenuList, with ItemRarity holding one rarity label per item row
	/// beside it. A Continue entry always comes last.
	/// </summary>
	public void ShowRewards(List<InventoryItem> commonItems, List<InventoryItem> rareItems, int gold, PopupDelegate confirmDelegate, bool showRarities = true, bool isSpecialReward = false) {
		Header.text = isSpecialReward ? Utils.LOCA("Special Reward", ELoca.UI) : Utils.LOCA("Reward", ELoca.UI);

		string rarityString = string.Empty;
		
		ItemMenuList.Clear();

		// The gold row comes first. Without it, the rarity column moves up 9 units to line up with
		// the first item row.
		if (gold > 0) {
			ItemMenuList.AddTextItem(gold + GameDefines.FormatTextAsGold("G", true), -1).SetTextAnchor(TextAnchor.MiddleCenter);
			ItemRarity.transform.localPosition = ItemRarityOriginPos;
		}
		else
			ItemRarity.transform.localPosition = ItemRarityOriginPos + Vector3.up * 9f;

		// Rare items are added before common ones, and both loops run backwards. Each item adds
		// one rarity line, so labels follow the same order as the rows.
		if (rareItems != null) {
			for (int i = rareItems.Count - 1; i >= 0; --i) {
				ItemMenuList.AddDisplayable(rareItems[i], -1).SetTextAnchor(TextAnchor.MiddleLeft);
				
				rarityString = Utils.AddNewLine(rarityString, GameDefines.FormatTextAsInfo(Utils.LOCA("rare", ELoca.UI)));
			}
		}
		
		for (int i = commonItems.Count - 1; i >= 0; --i) {
			ItemMenuList.AddDisplayable(commonItems[i], -1).SetTextAnchor(TextAnchor.MiddleLeft);

			rarityString = Utils.AddNewLine(rarityString, GameDefines.FormatTextAsGray(Utils.LOCA("common", ELoca.UI)));
		}
		
		ItemMenuList.AddTextItem(Utils.LOCA("Continue", ELoca.UI), -1).SetTextAnchor(TextAnchor.MiddleCenter);
		
		// Only overwrites when a callback is given; otherwise the previously stored one stays.
		if (confirmDelegate != null) 
			this.confirmDelegate = confirmDelegate;
		
		HideMenu();
		ItemMenuList.Open(true);
		// Preselects the last entry, Continue, so an immediate confirm closes the popup.
		ItemMenuList.SelectByIndex(ItemMenuList.DisplayableItemCount - 1);

		SetIsHatchOrEvolve(false, false);
		isMenuActive = true;
		Description.text = string.Empty;
		ItemRarity.text = rarityString;
		ItemRarity.gameObject.SetActive(showRarities);

		// The inner height becomes MinBoxSize.y plus the list's current height, and the outer box
		// keeps its original border margin. Both boxes grow around their centre, so the header
		// rises by half the growth: an inner height going from 100 to 160 lifts it by 30.
		Vector2 sizeDifference = originalOuterBoxSize - originalInnerBoxSize;
		InnerBox.dimensions = new Vector2(InnerBox.dimensions.x, MinBoxSize.y + ItemMenuList.CurrentSize.y);
		OuterBox.dimensions = InnerBox.dimensions + sizeDifference;
		HeaderBox.transform.localPosition = Utils.VectorChangeY(originalHeaderPosition, originalHeaderPosition.y + (InnerBox.dimensions.y - originalInnerBoxSize.y) / 2f);
		// The list moves down by half the difference between its TotalSize and CurrentSize
		// heights.
		Vector3 itemMenuPosition = originalItemMenuPosition + Vector3.down * (ItemMenuList.TotalSize - ItemMenuList.CurrentSize).y / 2f;
		// Without the rarity column, the list is centred horizontally.
		if (!showRarities)
			itemMenuPosition.x = 0;
		ItemMenuList.transform.localPosition = itemMenuPosition;
		Open();
	}

	/// <summary>
	/// Selecting any row, not just Continue, confirms and closes. The callback is copied first
	/// because Close clears it.
	/// </summary>
	protected void OnItemMenuListSelected(MenuListItem item) {
		SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
		
		PopupDelegate delegateRef = confirmDelegate;
		Close();
		
		if (delegateRef != null)
			delegateRef();
	}

	/// <summary>
	/// Gold and Continue rows are not inventory items, so hovering them closes the tooltip.
	/// </summary>
	protected void OnItemMenuListHovered(MenuListItem item) {
		InventoryItem inventoryItem = item.Displayable as InventoryItem;
		if (inventoryItem != null)
			ItemTooltip.Open(inventoryItem.Item, inventoryItem.Variation);
		else
			ItemTooltip.Close();
	}
	
	/// <summary>
	/// The Opening state times out into Open after the duration set in Awake. StartCinematic here
	/// is paired with EndCinematic in Close.
	/// </summary>
	protected void Open() {
		state.SetState(States.Opening);
		
		UIController.Instance.ShadeLayer.Show(gameObject);
		gameObject.SetActive(true);
		
		openingAnim.Open();
		
		GameController.Instance.GameState.StartCinematic(this);
	}
	
	/// <summary>
	/// Resets all per-popup state and closes both menu lists and the tooltip. Callbacks are cleared
	/// here, so callers must copy them before calling Close.
	/// </summary>
	public void Close() {
		state.SetState(States.Closed);
		confirmDelegate = null;
		declineDelegate = null;
		
		completeHatchingDelegate = null;
		hatchMonster = null;
		evolveFromMonster = null;
		
		ItemRarity.text = string.Empty;
		
		UIController.Instance.ShadeLayer.Hide(gameObject);
		ItemTooltip.Close();
		ItemTooltip.gameObject.SetActive(false);
		
		openingAnim.Close();
		
		GameController.Instance.GameState.EndCinematic(this);
		
		displayedItem = null;
		displayedVariation = 0;
		
		MenuList.Close(true, false);
		ItemMenuList.Close(true, false);
		
		hatchMonsterVisuals.Cleanup();
	}
	
	/// <summary>
	/// With a cancel button, the buttons sit side by side at x -40 and 40; otherwise Confirm is
	/// centred. IsSelectable also decides whether OnMenuSelectionCancelled declines or confirms.
	/// </summary>
	protected void UpdateMenu(bool hasCancelButton) {
		isMenuActive = true;

		CancelButton.IsSelectable = hasCancelButton;
		CancelButton.gameObject.SetActive(hasCancelButton);
		
		ConfirmButton.gameObject.SetActive(true);
		
		if (hasCancelButton) {
			ConfirmButton.transform.localPosition = new Vector3(-40f, 0f, -0.1f);
			CancelButton.transform.localPosition = new Vector3(40f, 0f, -0.1f);
		}
		else
			ConfirmButton.transform.localPosition = new Vector3(0f, 0f, -0.1f);

		MenuList.Open(true);
	}
	
	/// <summary>
	/// Only hides the buttons without closing MenuList. Clearing isMenuActive enables the continue
	/// shortcut in Update.
	/// </summary>
	protected void HideMenu() {
		isMenuActive = false;
		
		CancelButton.gameObject.SetActive(false);
		ConfirmButton.gameObject.SetActive(false);
	}

	protected void HideItemMenu() {
		ItemMenuList.gameObject.SetActive(false);
	}

	protected void SetIsHatchOrEvolve(bool isHatch, bool isEvolve) {
		Egg.gameObject.SetActive(isHatch);
		FromMonster.gameObject.SetActive(isEvolve);
		Monster.gameObject.SetActive(isHatch || isEvolve);
		
		// Monster starts fully transparent, and Egg and FromMonster start gray. The box grows to
		// HatchRequestBoxSize, the header moves up and the buttons move down by half the height
		// growth, and the description drops by the same amount. An inner height going from 80 to
		// 140 gives a difference of 60, moves them by 30, and puts the description at y -20.
		if (isHatch || isEvolve) {
			Monster.color = GameDefines.WhiteZeroA;
			Egg.color = GameDefines.Gray;
			FromMonster.color = GameDefines.Gray;

			Vector2 sizeDifference = HatchRequestBoxSize - originalInnerBoxSize;
			InnerBox.dimensions = HatchRequestBoxSize;
			OuterBox.dimensions = originalOuterBoxSize + sizeDifference;
			HeaderBox.transform.localPosition = Utils.VectorChangeY(originalHeaderPosition, originalHeaderPosition.y + sizeDifference.y / 2f);
			MenuList.RootElement.transform.localPosition = Utils.VectorChangeY(originalMenuRootPosition, originalMenuRootPosition.y - sizeDifference.y / 2f);
			Description.transform.localPosition = new Vector3(0f, 10f - sizeDifference.y / 2f, -0.1f);
		}
		else {
			OuterBox.dimensions = originalOuterBoxSize;
			InnerBox.dimensions = originalInnerBoxSize;
			HeaderBox.transform.localPosition = originalHeaderPosition;
			MenuList.RootElement.transform.localPosition = originalMenuRootPosition;
			
			if (isMenuActive)
				Description.transform.localPosition = new Vector3(0f, 10f, -0.1f);
			else
				Description.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		}
	}

	/// <summary>
	/// Runs confirmDelegate before closing. While a hatch is pending it does not close, and once
	/// FinishHatching clears completeHatchingDelegate the next confirm closes the popup.
	/// </summary>
	protected void OnMenuItemSelected(MenuListItem item) {
		if (item == ConfirmButton) {
			if (confirmDelegate != null)
				confirmDelegate();
			
			if (completeHatchingDelegate == null)
				Close();
		}
		else
			OnMenuSelectionCancelled();
	}
	
	/// <summary>
	/// With no selectable cancel button, as in single-OK popups, cancelling counts as confirming;
	/// otherwise the decline callback runs. The choice is made before Close clears both.
	/// </summary>
	protected void OnMenuSelectionCancelled() {
		PopupDelegate delegateRef = null;
		
		if (!CancelButton.IsSelectable) {
			if (confirmDelegate != null)
				delegateRef = confirmDelegate;
		}
		else if (declineDelegate != null) 
			delegateRef = declineDelegate;
		
		Close();
		
		if (delegateRef != null)
			delegateRef();
	}
	
	/// <summary>
	/// Hides the buttons and starts the tween and timer sequence. The egg-break effect fires at
	/// 1.25 s, the hatched monster's visuals start at 1.35 s and FinishHatching runs at 2.5 s,
	/// while five ghost clones of the egg play at once.
	/// </summary>
	protected void OnConfirmHatching() {
		MenuList.Close(false, false);
		MenuList.RootElement.gameObject.SetActive(false);
		
		ColorTween.StartTween(Egg.gameObject, GameDefines.Gray, GameDefines.White, 0.75f, ColorTween.Type.Linear, 0.5f);
		ColorTween.QueueTween(Egg.gameObject, GameDefines.White, GameDefines.WhiteZeroA, 0.1f, ColorTween.Type.Linear, 0.1f);

		ColorTween.StartTween(Monster.gameObject, GameDefines.WhiteZeroA, GameDefines.White, 0.5f, ColorTween.Type.Linear, 1.35f);
		ColorTween.QueueTween(Monster.gameObject, GameDefines.White, GameDefines.Gray, 0.75f);
		
		isHatching = true;
		hatchingDotsCount = 1;
		Description.text = "";
		
		Timer.StartTimer(gameObject, 1.25f, PlayEggBreakEffect);
		Timer.StartTimer(gameObject, 2.5f, FinishHatching);
		
		cloneCount = 0;
		for (int i = 0; i < 5; ++i)
			StartClone(false);
		
		Timer.StartTimer(gameObject, 1.35f, EnableHatchedMonsterVisuals);
	}

	/// <summary>
	/// Same sequence as hatching, but it clones the source monster, has no egg-break effect and
	/// plays the evolve sound immediately.
	/// </summary>
	protected void OnConfirmEvolving() {
		MenuList.Close(false, false);
		MenuList.RootElement.gameObject.SetActive(false);
		
		ColorTween.StartTween(FromMonster.gameObject, GameDefines.Gray, GameDefines.White, 0.75f, ColorTween.Type.Linear, 0.5f);
		ColorTween.QueueTween(FromMonster.gameObject, GameDefines.White, GameDefines.WhiteZeroA, 0.5f, ColorTween.Type.Linear, 0.1f);
		
		ColorTween.StartTween(Monster.gameObject, GameDefines.WhiteZeroA, GameDefines.White, 0.5f, ColorTween.Type.Linear, 1.35f);
		ColorTween.QueueTween(Monster.gameObject, GameDefines.White, GameDefines.Gray, 0.75f);
		
		isHatching = true;
		hatchingDotsCount = 1;
		Description.text = "";
		
		SFXController.Instance.PlaySFX(SFXController.Instance.SFXEvolve);
		Timer.StartTimer(gameObject, 2.5f, FinishHatching);
		
		cloneCount = 0;
		for (int i = 0; i < 5; ++i)
			StartClone(true);
		
		Timer.StartTimer(gameObject, 1.35f, EnableHatchedMonsterVisuals);
	}
	
	/// <summary>
	/// The MonsterVisuals added in Awake are torn down again by Cleanup in Close.
	/// </summary>
	protected void EnableHatchedMonsterVisuals() {
		hatchMonsterVisuals.Init(hatchMonster, MonsterAnimator, true);
	}
	
	/// <summary>
	/// The particle object is placed at the egg's world position and given a ParticleAutoDestroyer.
	/// </summary>
	protected void PlayEggBreakEffect() {
		GameObject egb = GameObject.Instantiate(EggBreaksParticleEffect);
		egb.transform.position = Egg.transform.position;
		egb.AddComponent<ParticleAutoDestroyer>();
		SFXController.Instance.PlaySFX(SFXController.Instance.SFXEggBreaks);
	}

	/// <summary>
	/// Creates a ghost copy of the egg, or of the animated source monster, under the same parent.
	/// It fades in and shrinks to normal scale, then is destroyed after 1.25 s. Clones 0 to 4 sit
	/// at z offsets 0.09 down to 0.05 and start at scales 2 to 6.
	/// </summary>
	private void StartClone(bool isEvolving) {
		GameObject go = new GameObject();
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();

		if (isEvolving) {
			sprite.SetSprite(FromMonster.Collection, FromMonster.spriteId);
			sprite.Shift = FromMonster.Shift;
			tk2dSpriteAnimator anim = go.AddComponent<tk2dSpriteAnimator>();
			anim.Library = FromMonster.GetComponent<tk2dSpriteAnimator>().Library;
			anim.Play("idle");
			
			go.transform.SetParent(FromMonster.transform.parent, false);
			go.transform.localPosition = FromMonster.transform.localPosition + new Vector3(0f, 0f, 0.09f - 0.01f * cloneCount);
		}
		else {
			sprite.SetSprite(Egg.Collection, Egg.spriteId);
			go.transform.SetParent(Egg.transform.parent, false);
			go.transform.localPosition = Egg.transform.localPosition + new Vector3(0f, 0f, 0.09f - 0.01f * cloneCount);	
		}
		
		Vector3 scale = Vector2.one * (2f + cloneCount);
		ColorTween.StartTween(go, GameDefines.GrayZeroA, GameDefines.GrayAlpha(0.25f), 1.5f, ColorTween.Type.Linear, 0f);
		ScaleTween.StartTween(go, scale, Vector2.one, 1f, ScaleTween.Type.Accelerated);
		
		go.AddComponent<AutoDestroyer>().DestroyTimer = 1.25f;
		++cloneCount;
	}

	/// <summary>
	/// Builds the dot text from the current count, so a count of 1 gives ".", 2 gives ". ." and 3
	/// gives ". . .". It reschedules itself every 0.6 s while the incremented count stays below 4.
	/// </summary>
	protected void UpdateHatchingText() {
		string dotString = ".";
		for (int i = 1; i < hatchingDotsCount; ++i) {
			dotString += " .";
		}
		
		Description.text = dotString;
		++hatchingDotsCount;
		
		if (hatchingDotsCount < 4) 
			Timer.StartTimer(gameObject, 0.6f, UpdateHatchingText);
	}
	
	/// <summary>
	/// Moves the caller's callback into confirmDelegate and clears completeHatchingDelegate, so the
	/// OK button now confirms and closes. Because the cancel button is not selectable, cancelling
	/// runs the same callback.
	/// </summary>
	protected void FinishHatching() {
		isHatching = false;
		confirmDelegate = completeHatchingDelegate;
		completeHatchingDelegate = null;
		
		MenuList.RootElement.gameObject.SetActive(true);
		
		UpdateMenu(false);
		MenuList.Open(true);
		
		AchievementsManager achievementsMgr = AchievementsManager.Instance;

		string monsterName = GameDefines.FormatTextAsInfo(hatchMonster.GetName());
		
		// Uses the shift stored by ShowHatchRequest. Light and dark shifts both count toward the
		// shifted achievement.
		if (shift == EShift.Light) {
			monsterName = string.Format(Utils.LOCA("light-shifted {0}", ELoca.UI), monsterName);
			achievementsMgr.OnMonsterShifted();
		}
		else if (shift == EShift.Dark) {
			monsterName = string.Format(Utils.LOCA("dark-shifted {0}", ELoca.UI), monsterName);
			achievementsMgr.OnMonsterShifted();
		}

		if (evolveFromMonster != null) {
			Description.text = string.Format(Utils.LOCA("Evolved into {0}!", ELoca.UI), monsterName);
			achievementsMgr.OnMonsterEvolved();
		}
		else {
			Description.text = string.Format(Utils.LOCA("Hatched a {0}!", ELoca.UI), monsterName);
			achievementsMgr.OnMonsterHatched();
		}
		
		// evolveFromMonster is null for a hatch.
		achievementsMgr.CheckHatchedMonsterTypesForAchievement(evolveFromMonster);
	}
	
	/// <summary>
	/// The originals are captured here, before any Show method changes the layout.
	/// </summary>
	private void Awake() {
		ItemTooltip.gameObject.SetActive(true);
		state = new StateMachine<States>();
		state.GetState(States.Opening).StateDefaultDuration = 0.2f;
		state.GetState(States.Opening).TimeoutFunction = OnOpeningFinished;
		
		originalInnerBoxSize = InnerBox.dimensions;
		originalOuterBoxSize = OuterBox.dimensions;
		originalHeaderPosition = HeaderBox.transform.localPosition;
		originalMenuRootPosition = MenuList.RootElement.transform.localPosition;
		originalItemMenuPosition = ItemMenuList.transform.localPosition;
		ItemRarityOriginPos = ItemRarity.transform.localPosition;
		
		hatchMonsterVisuals = Monster.gameObject.AddComponent<MonsterVisuals>();
	}

	/// <summary>
	/// Starts hidden. The two buttons are added to MenuList only once, and all later popups reuse
	/// them.
	/// </summary>
	private void Start() {
		openingAnim = GetComponent<UIOpeningAnim>();
		
		gameObject.SetActive(false);

		MenuList.OnItemSelected = OnMenuItemSelected;
		MenuList.OnSelectionCancelled = OnMenuSelectionCancelled;
		MenuList.AddMenuItem(ConfirmButton);
		MenuList.AddMenuItem(CancelButton);

		ItemMenuList.OnItemSelected = OnItemMenuListSelected;
		ItemMenuList.OnItemHovered = OnItemMenuListHovered;
	}
	
	private void ChangeSize(Vector2 innerBoxSize) {
		
	}

	/// <summary>
	/// state.Update drives the Opening timeout. The continue shortcut applies only when no menu is
	/// active and the cinematic game state allows input.
	/// </summary>
	private void Update() {
		state.Update();
		
		if (!isMenuActive && GameController.Instance.GameState.IsInputAllowed(GameStateManager.GameStates.Cinematic)) { 
			if (state.IsState(States.Open) || state.IsState(States.Opening)) {
				if (InputController.Instance.GetContinueDown()) {
					SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
					
					PopupDelegate delegateRef = confirmDelegate;
					Close();
					
					if (delegateRef != null)
						delegateRef();
				}
			}
		}
	}
	
	private void OnOpeningFinished() {
		state.SetState(States.Open);
	
		if (displayedItem != null)
			ItemTooltip.Open(displayedItem, displayedVariation);
	}
}
