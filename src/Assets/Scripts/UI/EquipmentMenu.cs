/*
 * Shows one monster's equipment slots beside its stats, lets the player pick a slot, browse a
 * filtered and paged inventory list, and see stat changes before equipping. Awake connects the
 * callbacks of the slot list (MenuList) and the inventory list (InventoryEquipment), and Start
 * adds the slot rows and hides the menu. Open resets the filter and calls SelectMonster, which
 * rebuilds every label and slot row from the current monster. Choosing a slot locks MenuList and
 * opens the inventory. Hovering an item previews it by equipping it briefly and then putting back
 * what that replaced, and selecting it swaps it with the player inventory.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EquipmentMenu : MonoBehaviour
{
	public BaseStatsView BaseStatsView;
	
	public tk2dSprite Monster;
	public tk2dTextMesh MonsterName;
	public tk2dSpriteAnimator MonsterAnimator;
	public tk2dTextMesh Level;
	
	public MenuList MenuList;
	
	public MenuList InventoryEquipment;
	public PagedMenuList PagedInventoryMenu;
	
	public ItemTooltip ItemTooltip;
	
	public tk2dTiledSprite InventoryHeader;
	public Vector2 InventoryBorderSize;
	
	public GameObject UnequipButton;
	public GameObject UnequipAllButton;
	
	public EquipmentFilterMenu FilterMenu;
	public tk2dTextMesh FilterButtonText;
	
	public UIOpeningAnim OpeningAnim;
	
	/// <summary>
	/// Monster being edited; only SelectMonster sets it, and every equip, preview and unequip path
	/// reads it.
	/// </summary>
	Monster monster;
	public Monster CurrentMonster{ get{ return monster; } }
	
	/// <summary>
	/// Base positions, captured once in Awake so later offsets are always applied to the same
	/// origin rather than piling up.
	/// </summary>
	Vector3 originalInventoryPos;
	Vector3 originalUnequipPos;
	
	MonsterVisuals monsterVisuals;
	
	/// <summary>
	/// Slot rows in slot order: GetCurrentSlot casts the MenuList index straight to EquipmentSlot,
	/// so row i must match slot value i. Row 1 is the optional second weapon and row 5 the optional
	/// fourth accessory.
	/// </summary>
	public List<MenuListItem> InventoryItems;
	
	public GameObject AccessoriesRoot;
	
	bool isOpen;
	public void Open( Monster monster ){
		FilterMenu.CurrentFilter = EquipmentFilterMenu.EFilterType.None;
		UpdateFilterButton();
		
		UIController.Instance.ShadeLayer.Show( this.gameObject );
		OpeningAnim.Open( true );
		
		SelectMonster( monster );
		// A null item hides every preview label; the slot argument is ignored on that branch.
		SelectPreviewIem( null, EquipmentManager.EquipmentSlot.Weapon );
		
		gameObject.SetActive( true );
		
		isOpen = true;
		
		MenuList.Open( true, 0.03f );
	}
	
	Vector3 originalMonsterPos;
	
	public tk2dTextMesh CurrentAttack;
	public tk2dTextMesh CurrentMagic;
	public tk2dTextMesh CurrentDefense;
	public tk2dTextMesh CurrentHealth;
	public tk2dTextMesh CurrentMana;
	public tk2dTextMesh CurrentCritChance;
	public tk2dTextMesh CurrentCritDmg;
	public tk2dTextMesh CurrentManaRegen;
	public tk2dTextMesh CurrentDamageReduction;
	public tk2dTextMesh PreviewAttack;
	public tk2dTextMesh PreviewMagic;
	public tk2dTextMesh PreviewDefense;
	public tk2dTextMesh PreviewHealth;
	public tk2dTextMesh PreviewMana;
	public tk2dTextMesh PreviewCritChance;
	public tk2dTextMesh PreviewCritDmg;
	public tk2dTextMesh PreviewManaRegen;
	public tk2dTextMesh PreviewDamageReduction;
	
	public void Close(){		
		UIController.Instance.ShadeLayer.Hide( this.gameObject );
		OpeningAnim.Close(false);
		
		ItemTooltip.Close();
		
		isOpen = false;
		
		ItemTooltip.gameObject.SetActive( false );
		
		// monsterVisuals is added in Awake, so Close relies on Awake having run.
		monsterVisuals.Disable();
	}
	
	/// <summary>
	/// Equip returns whatever was in the slot before, or null if it was empty. The new item leaves
	/// the inventory, the old one goes back into it, and SelectMonster then refreshes all labels.
	/// </summary>
	public void EquipNewItem( InventoryItem equipment, EquipmentManager.EquipmentSlot slot ){
		Equipment returnedEquipment = monster.Equipment.Equip( equipment.Equipment, slot );
		PlayerController.Instance.Inventory.RemoveItem(equipment.Equipment);
		
		if( returnedEquipment != null )
			PlayerController.Instance.Inventory.AddItem( returnedEquipment );
		
		SelectMonster( monster );
	}
	
	bool has4thAccessory;
	
	/// <summary>
	/// Rebuilds the whole view for a monster and shows or hides the optional slot rows.
	/// </summary>
	void SelectMonster( Monster monster ){
		this.monster = monster;
		
		bool hasMultipleWeaponSlots = (monster.Equipment.GetWeaponSlotCount() > 1);
		InventoryItems[1].IsSelectable = hasMultipleWeaponSlots;
		InventoryItems[1].gameObject.SetActive( hasMultipleWeaponSlots );
		// With a second weapon row visible, the accessory block moves 18 units down to make room.
		AccessoriesRoot.transform.localPosition = hasMultipleWeaponSlots ? new Vector3( 0, -18, 0 ) : Vector3.zero;
		
		// Also read by UpdateUnquipButtons to place the unequip buttons.
		has4thAccessory = ( monster.Equipment.GetAccessorieSlotCount() > 3 );
		InventoryItems[5].IsSelectable = has4thAccessory;
		InventoryItems[5].gameObject.SetActive( has4thAccessory );
		
		BaseStatsView.DisplayBaseStats( monster );
		
		Level.text = "Lvl " + monster.Level;
		
		CurrentAttack.text = monster.CurrentStats.attack.ToString();
		CurrentMagic.text = monster.CurrentStats.magic.ToString();
		CurrentDefense.text = monster.CurrentStats.defense.ToString();
		CurrentHealth.text = monster.CurrentStats.health.ToString();
		CurrentMana.text = monster.CurrentStats.mana.ToString();
		// Fractions are shown as whole percents, e.g. critChance 0.15 gives "15%".
		CurrentCritChance.text = Mathf.RoundToInt( monster.CurrentStats.critChance * 100 ) + "%";
		CurrentCritDmg.text = "+" + Mathf.RoundToInt( monster.CurrentStats.critDamage * 100 ) + "%";
		CurrentManaRegen.text = monster.ManaRegeneration.ToString();
		// Combines the monster's reduction with the stat multiplier: GetDamageReduction 0.2 and
		// damageReduction 0.9 give 1 - 0.8 * 0.9 = 0.28, shown as "28%".
		CurrentDamageReduction.text = Mathf.RoundToInt((1-(1-monster.GetDamageReduction()) * monster.CurrentStats.damageReduction)*100).ToString() + "%";
		
		Monster.SetSprite( monster.Sprite.Collection, monster.Sprite.spriteId );
		
		monsterVisuals.Init( monster, MonsterAnimator, true );
		MonsterAnimator.Library = monster.Animator.Library;
		MonsterAnimator.Play( "idle" );
		
		// Always computed from the Awake position, so switching monsters does not drift the
		// sprite.
		Monster.transform.localPosition = Utils.GetUIMonsterPosition( originalMonsterPos, monster );
		
		MonsterName.text = monster.GetName();
		
		// Hidden optional rows are skipped so they are not filled.
		for( int i=0; i<monster.Equipment.Equipment.Length; i++ ){
			if( i==1 && !hasMultipleWeaponSlots ) continue;
			if( i==5 && !has4thAccessory ) continue;
			
			InventoryItems[i].SetDisplayable( monster.Equipment.Equipment[i] );
		}
	}
	
	void UpdateUnquipButtons() {
		bool show = (MenuList.CurrentSelected.Displayable != null);
		// Without a fourth accessory row, the buttons move up 18 units to close the gap.
		Vector3 offset = has4thAccessory ? originalUnequipPos : originalUnequipPos + new Vector3(0,18,0); 
		
		UnequipButton.transform.localPosition = offset;
		UnequipButton.gameObject.SetActive( show );
		// Unequip All sits 16 units below Unequip when Unequip is shown, and takes its place when
		// it is hidden.
		UnequipAllButton.transform.localPosition = show ? offset + new Vector3(0,-16,0) : offset;
	}
	
	/// <summary>
	/// Previews an item by really equipping it, reading the new stats, then equipping the returned
	/// item back. This relies on Equip recomputing CurrentStats. The player inventory is not
	/// touched here, so only the temporary swap changes state.
	/// </summary>
	public void SelectPreviewIem( Equipment equipment, EquipmentManager.EquipmentSlot slot ){
		if( equipment != null ){
			int attackBefore = monster.CurrentStats.attack;
			int magicBefore = monster.CurrentStats.magic;
			int defenseBefore = monster.CurrentStats.defense;
			int healthBefore = monster.CurrentStats.health;
			int manaBefore = monster.CurrentStats.mana;
			float critChanceBefore = monster.CurrentStats.critChance;
			float critDamageBefore = monster.CurrentStats.critDamage;
			int manaRegenBefore = monster.ManaRegeneration;
			// Same combined damage reduction as in SelectMonster, so preview and current values
			// match.
			float damageReductionBefore = (1-(1-monster.GetDamageReduction()) * monster.CurrentStats.damageReduction);
			
			Equipment equipmentReturned = monster.Equipment.Equip( equipment, slot );
			
			int attack = monster.CurrentStats.attack;
			int magic = monster.CurrentStats.magic;
			int defense = monster.CurrentStats.defense;
			int health = monster.CurrentStats.health;
			int mana = monster.CurrentStats.mana;
			float critChance = monster.CurrentStats.critChance;
			float critDamage = monster.CurrentStats.critDamage;
			int manaRegen = monster.ManaRegeneration;
			float damageReduction = (1-(1-monster.GetDamageReduction()) * monster.CurrentStats.damageReduction);
			
			PreviewValue( PreviewAttack, attackBefore, attack, false );
			PreviewValue( PreviewMagic, magicBefore, magic, false );
			PreviewValue( PreviewDefense, defenseBefore, defense, false );
			PreviewValue( PreviewHealth, healthBefore, health, false );
			PreviewValue( PreviewMana, manaBefore, mana, false );
			PreviewValue( PreviewCritChance, critChanceBefore, critChance, true );
			PreviewValue( PreviewCritDmg, critDamageBefore, critDamage, true );
			PreviewValue( PreviewManaRegen, manaRegenBefore, manaRegen, false );
			PreviewValue( PreviewDamageReduction, damageReductionBefore, damageReduction, true );
			
			// Puts the previous item back; if the slot was empty, this re-equips null.
			monster.Equipment.Equip( equipmentReturned, slot );
		}else{
			PreviewAttack.gameObject.SetActive( false );
			PreviewMagic.gameObject.SetActive( false );
			PreviewDefense.gameObject.SetActive( false );
			PreviewHealth.gameObject.SetActive( false );
			PreviewMana.gameObject.SetActive( false );
			PreviewCritChance.gameObject.SetActive( false );
			PreviewCritDmg.gameObject.SetActive( false );
			PreviewManaRegen.gameObject.SetActive( false );
			PreviewDamageReduction.gameObject.SetActive( false );
		}
	}
	
	/// <summary>
	/// Shows the change from oldValue to newValue in green with "+" for gains, or reddish for
	/// losses, where the number carries its own minus sign. Integer stats arrive as floats, e.g. 12
	/// to 9 shows "-3".
	/// </summary>
	void PreviewValue( tk2dTextMesh text, float oldValue, float newValue, bool percent ){
		// Percent values are compared after rounding to whole percents, so a tiny float difference
		// hides the label. For example, 0.10 to 0.15 shows "+5%".
		if(percent && Mathf.RoundToInt( (newValue-oldValue)*100 ) == 0) text.gameObject.SetActive(false);
		else if( oldValue != newValue ){
			text.gameObject.SetActive( true );
			if( newValue > oldValue ){
				text.text = "+";
				text.color = new Color(0.2f,0.45f,0);
			}else{
				text.text = string.Empty;
				text.color = new Color(0.5f,0.18f,0.08f);
			}
			
			if( percent )
				text.text += Mathf.RoundToInt( (newValue-oldValue)*100 ) + "%";
			else
				text.text += (newValue-oldValue).ToString();
		}else{
			text.gameObject.SetActive( false );
		}
	}
	
	/// <summary>
	/// Positions are captured here before any code moves these objects.
	/// </summary>
	void Awake(){		
		InventoryEquipment.gameObject.SetActive( true );
		ItemTooltip.gameObject.SetActive( true );
		
		MenuList.OnItemSelected = OnItemSelected;
		MenuList.OnSelectionCancelled = OnSelectionCancelled;
		MenuList.OnItemHovered = OnItemHovered;
		
		InventoryEquipment.OnItemHovered = OnInventoryItemHovered;
		InventoryEquipment.OnItemSelected = OnInventoryItemSelected;
		InventoryEquipment.OnSelectionCancelled = CloseInventoryMenu;
		
		PagedInventoryMenu.OnShowDisplayable = OnShowInventoryItem;
		PagedInventoryMenu.OnShowPage = OnOpenInventoryPage;
		
		// Created once per menu and re-initialised on every SelectMonster call.
		monsterVisuals = Monster.gameObject.AddComponent<MonsterVisuals>();
		
		originalInventoryPos = InventoryEquipment.transform.localPosition;
		originalUnequipPos = UnequipButton.transform.localPosition;
		originalMonsterPos = Monster.transform.localPosition;
		
		FilterMenu.gameObject.SetActive( true );
	}
	
	void Start(){
		for( int i=0; i<InventoryItems.Count; i++ )
			MenuList.AddMenuItem( InventoryItems[i] );
		
		// The menu stays hidden until Open.
		gameObject.SetActive( false );
	}
	
	void Update(){
		if( !IsInteractive() ) return;
		
		// Input is read only while the menu is open and the game state allows menu input.
		if( InputController.Instance.GetKeyDown( EInputType.LeftMonster ) ){
			SwitchMonster(true);
		}else if( InputController.Instance.GetKeyDown( EInputType.RightMonster ) ){
			SwitchMonster(false);
		}else if( InputController.Instance.GetKeyDown( EInputType.Interact ) ){
			// Interact has two meanings: while browsing the inventory it toggles the filter,
			// otherwise it unequips the current slot.
			if( InventoryEquipment.IsSelecting ){
				OpenFilterMenu();
			}else{
				UnequipItem();
			}
		}else if( InputController.Instance.GetKeyDown(EInputType.BuffInfo) ){
			UnequipAll();
		}
	}
	
	void UnequipAll() {
		// Only possible from the slot list while it is unlocked. The list stays locked until
		// UnequipAllSelected runs with the chosen popup index.
		if( MenuList.IsSelecting && !MenuList.IsLocked){
			MultiChoicePopup.Instance.Open( true, UnequipAllSelected, Utils.LOCA("Unequip all Equipment"), 0, Utils.LOCA("from this Monster"), Utils.LOCA("from all inactive Monsters"), Utils.LOCA("from all active Monsters"), Utils.LOCA("from all Monsters"), Utils.LOCA("Cancel") );
			MenuList.SetLocked(true);
		}
	}

	/// <summary>
	/// Indexes follow the popup options: 0 this monster, 1 inactive, 2 active, 3 all. Cancel (4)
	/// skips every branch but still refreshes and unlocks.
	/// </summary>
	void UnequipAllSelected( int index ) {
		if( index==0 ){
			monster.Equipment.UnequipAll();
		}
		if( index==1 || index==3 ){
			foreach( Monster m in PlayerController.Instance.Monsters.Inactive )
				m.Equipment.UnequipAll();
			
			// Farm monsters count as inactive here.
			foreach( Monster m in PlayerController.Instance.Monsters.FarmMonsters )
				m.Equipment.UnequipAll();
		}
		if( index==2 || index==3 ){
			foreach( Monster m in PlayerController.Instance.Monsters.Active )
				m.Equipment.UnequipAll();
		}
		
		SelectMonster(monster);
		
		UpdateUnquipButtons();
		
		ItemTooltip.Close();
		
		MenuList.SetLocked(false);
	}
	
	void OnItemSelected( MenuListItem item ){		
		// The slot list stays locked while the inventory is open; CloseInventoryMenu unlocks it.
		MenuList.SetLocked(true);
		
		OpenInventoryMenu();
	}
	
	void OnInventoryItemSelected( MenuListItem item ){
		EquipNewItem( (InventoryItem)item.Displayable, GetCurrentSlot() );
		
		CloseInventoryMenu();
	}
	
	EquipmentManager.EquipmentSlot GetCurrentSlot(){
		return (EquipmentManager.EquipmentSlot)MenuList.CurrentIndex;
	}
	
	/// <summary>
	/// Rebuilds the inventory list for the current slot: items rejected by the filter are skipped,
	/// weapon slots list only weapons, and every other slot lists only non-weapons.
	/// </summary>
	public void OpenInventoryMenu(){
		PagedInventoryMenu.Clear();
		InventoryManager inventory = PlayerController.Instance.Inventory;
		
		for( int i=0; i<inventory.Equipment.Count; i++ ){
			if( !FilterMenu.FilterEquipment( inventory.Equipment[i].Equipment ) ) continue;
			if( GetCurrentSlot() == EquipmentManager.EquipmentSlot.Weapon || GetCurrentSlot() == EquipmentManager.EquipmentSlot.Weapon2 ){
				if( inventory.Equipment[i].Equipment.Type == Equipment.EquipmentType.Weapon )
					PagedInventoryMenu.AddDisplayable( inventory.Equipment[i] );
			}else{
				if( inventory.Equipment[i].Equipment.Type != Equipment.EquipmentType.Weapon )
					PagedInventoryMenu.AddDisplayable( inventory.Equipment[i] );
			}
		}
		
		PagedInventoryMenu.Open(true, false);
	}
	
	/// <summary>
	/// Sizes the background to the page content plus border, and the header 6 units narrower. The
	/// list then shifts right by half its extra width: TotalSize.x 200 with item width 100 moves it
	/// 50 units.
	/// </summary>
	void OnOpenInventoryPage() {
		InventoryEquipment.GetComponent<tk2dSlicedSprite>().dimensions = InventoryEquipment.TotalSize + InventoryBorderSize;
		InventoryHeader.dimensions = new Vector2( InventoryEquipment.TotalSize.x + InventoryBorderSize.x - 6, InventoryHeader.dimensions.y );
		
		InventoryEquipment.SetPosition( originalInventoryPos + Vector3.right*(InventoryEquipment.TotalSize.x - InventoryEquipment.MenuListItemPrefab.ExpandedItemSize.x)/2 );
	}
	
	void OnShowInventoryItem( IMenuListDisplayable displayable, MenuListItem menuItem ) {
		InventoryItem item = displayable as InventoryItem;
		Utils.AdjustInventoryText( menuItem, item );
		
		// Greys out items the monster cannot equip, and items the manager's type checks report for
		// this slot.
		bool disabled = item.Equipment.Type == Equipment.EquipmentType.Weapon ? monster.Equipment.HasWeaponTypeEquipped( GetCurrentSlot(), item.Equipment ) : monster.Equipment.HasAccessoryTypeEquipped( GetCurrentSlot(), item.Equipment );
		menuItem.SetDisabled( !item.Equipment.CanEquip(monster) || disabled );
	}
	
	void CloseInventoryMenu(){
		InventoryEquipment.Close(true, false);
		
		MenuList.SetLocked( false );
		
		// Clears the preview, then re-runs the slot hover so the tooltip and unequip buttons match
		// the slot again.
		SelectPreviewIem( null, EquipmentManager.EquipmentSlot.Weapon );
		OnItemHovered( MenuList.CurrentSelected as MenuListItem );
	}
	
	/// <summary>
	/// Leaving this menu returns control to the in-game menu.
	/// </summary>
	void OnSelectionCancelled(){		
		Close();
		
		UIController.Instance.IngameMenu.ReturnFromSubmenu();
		MenuList.SetSelecting( false, 0f );
	}
	
	void OnItemHovered( MenuListItem item ){
		ItemTooltip.Open( (BaseItem)item.Displayable, 0 );
		UpdateUnquipButtons();
	}
	
	void OnInventoryItemHovered( MenuListItem item ){
		// An entry with no item clears the preview and tooltip.
		if( item.Displayable != null ){
			Equipment equipment = ((InventoryItem)item.Displayable).Equipment;
			
			SelectPreviewIem( equipment, GetCurrentSlot() );
			
			ItemTooltip.Open( equipment, 0 );
		}else{
			SelectPreviewIem( null, GetCurrentSlot() );
			ItemTooltip.Open( null, 0 );
		}
	}
	
	bool IsInteractive(){
		return isOpen && GameStateManager.Instance.IsInputAllowed( GameStateManager.GameStates.IngameMenu );
	}
	
	void SwitchMonster( bool bSwitchingLeft ){
		FilterMenu.CurrentFilter = EquipmentFilterMenu.EFilterType.None;
		UpdateFilterButton();
		
		// Left moves to the previous monster (-1) and right to the next (+1). The filter is reset
		// first, and afterwards the first slot is selected and any open filter or inventory
		// submenu is closed.
		SelectMonster( PlayerController.Instance.Monsters.GetNextMonster( monster, bSwitchingLeft ? -1 : 1 ) );
		
		SelectPreviewIem( null, EquipmentManager.EquipmentSlot.Weapon );
		
		MenuList.SetLocked(false);
		MenuList.SelectByIndex(0,false);
		
		if( FilterMenu.Menu.IsSelecting )
			FilterMenu.Menu.Close( true, false );
		
		if( InventoryEquipment.IsSelecting )
			CloseInventoryMenu();
		
		SFXController.Instance.PlaySFX( SFXController.Instance.SFXMonsterTurn );
	}
	
	/// <summary>
	/// Works as a toggle: with no filter it locks the inventory and opens the filter menu,
	/// otherwise it clears the filter and rebuilds the list unfiltered.
	/// </summary>
	public void OpenFilterMenu(){
		if( FilterMenu.Menu.IsSelecting ) return;
		
		SFXController.Instance.PlaySFX( SFXController.Instance.SFXMenuConfirm );
		
		if( FilterMenu.CurrentFilter == EquipmentFilterMenu.EFilterType.None ){
			InventoryEquipment.SetLocked( true );
			FilterMenu.Open();
		}else{
			FilterMenu.CurrentFilter = EquipmentFilterMenu.EFilterType.None;
			
			OpenInventoryMenu();
			UpdateFilterButton();
		}
	}
	
	public void UpdateFilterButton(){
		FilterButtonText.text = ( FilterMenu.CurrentFilter == EquipmentFilterMenu.EFilterType.None ) ? Utils.LOCA("Filter") : Utils.LOCA("Remove Filter");
	}
	
	void UnequipItem(){
		// Acts only when the selected slot row holds an item.
		if( MenuList.IsSelecting && MenuList.CurrentSelected.Displayable != null ){
			monster.Equipment.Unequip( GetCurrentSlot() );
			SelectMonster( monster );
			
			UpdateUnquipButtons();
			ItemTooltip.Close();
		}
	}
	
	#region UI
	/// <summary>
	/// Entry points for on-screen buttons, with the same guards as the keyboard path in Update.
	/// </summary>
	public void TryUnequipItem(){
		if( IsInteractive() && !InventoryEquipment.IsSelecting )
			UnequipItem();
	}
	
	public void TryOpeningFilterMenu(){
		if( IsInteractive() && InventoryEquipment.IsSelecting )
			OpenFilterMenu();
	}

	public void TrySwitchMonster( bool bSwitchingLeft ){
		if( IsInteractive() )
			SwitchMonster( bSwitchingLeft );
	}
	#endregion
}
