/*
 * Shows one monster's status screen: its level, experience bar, current stats, sprite, equipment,
 * recent meals, action skills, passive skills and base skills, each list in its own MenuList. Open
 * calls SetMonster, which rebuilds every list for the given monster, links the four lists into a
 * 2x2 navigation grid and focuses the first one that has content. The left and right monster
 * inputs, read in Update or passed to TrySwitchMonster, rebuild the screen through the same
 * SetMonster path for a neighbouring monster. Close hides the tooltips, ends selection in all four
 * lists and hands control back to the in-game menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StatusMenu : MonoBehaviour 
{

	public bool IsOpen { get; protected set; }

	
	public UIOpeningAnim OpeningAnim;
	public BaseStatsView BaseStatsView;
	
	public tk2dSprite Monster;
	public tk2dTextMesh MonsterName;
	public tk2dSpriteAnimator MonsterAnimator;
	
	public tk2dTextMesh Level;
	public tk2dSlicedSprite ExpBar;
	public tk2dTextMesh MonsterTypes;
	public tk2dTextMesh DodgeTitle;
	
	public tk2dTextMesh CurrentAttack;
	public tk2dTextMesh CurrentMagic;
	public tk2dTextMesh CurrentDefense;
	public tk2dTextMesh CurrentHealth;
	public tk2dTextMesh CurrentMana;
	public tk2dTextMesh CurrentCritChance;
	public tk2dTextMesh CurrentCritDmg;
	public tk2dTextMesh CurrentManaRegen;
	public tk2dTextMesh CurrentDamageReduction;
	public tk2dTextMesh CurrentDodge;
	
	public MenuList EquipmentMenu;
	public MenuList FoodMenu;
	public MenuList BaseSkillMenu;
	public MenuList SkillMenu;
	
	public SkillTooltip SkillTooltip;
	public ItemTooltip ItemTooltip;
	
	public List<MenuListItem> Equipment;
	public List<MenuListItem> Food;
	
	protected Monster monster;
    protected MonsterVisuals monsterVisuals;

    protected Vector3 originalMonsterPos;
	protected bool hasEquipment = false;
	protected bool hasFood = false;
	protected bool hasSkills = false;
	protected bool hasBaseSkills = false;

	protected List<MenuListItem> tempSkills = new List<MenuListItem>();

	/// <summary>
	/// Stores the monster sprite's starting position so each later placement is computed from that
	/// base rather than from the previous monster's offset. Also wires the cancel and hover
	/// callbacks: equipment and food entries show the item tooltip, skill entries show the skill
	/// tooltip.
	/// </summary>
	void Awake()
	{
		originalMonsterPos = Monster.transform.localPosition;

        EquipmentMenu.OnSelectionCancelled = OnSelectionCancelled;
		EquipmentMenu.OnItemHovered = OnBaseItemHovered;
		FoodMenu.OnSelectionCancelled = OnSelectionCancelled;
		FoodMenu.OnItemHovered = OnBaseItemHovered;
        BaseSkillMenu.OnSelectionCancelled = OnSelectionCancelled;
		BaseSkillMenu.OnItemHovered = OnSkillItemHovered;
		SkillMenu.OnSelectionCancelled = OnSelectionCancelled;
		SkillMenu.OnItemHovered = OnSkillItemHovered;

        monsterVisuals = Monster.gameObject.AddComponent<MonsterVisuals>();
	}

	/// <summary>
	/// Adds the fixed equipment and food rows to their menus once; SetMonster only fills, shows or
	/// hides these rows and never recreates them. The menu then starts inactive until Open.
	/// </summary>
	void Start()
	{        
		foreach (var item in Equipment)
		{
			EquipmentMenu.AddMenuItem(item);
		}

		foreach (var item in Food)
		{
			FoodMenu.AddMenuItem(item);
		}

		gameObject.SetActive(false);
	}
	
	public void Open(Monster monster)
	{
		IsOpen = true;

		SetMonster(monster);
		OpeningAnim.Open(true);
		
		UIController.Instance.ShadeLayer.Show(gameObject);
	}
	
	public void Close()
	{
		UIController.Instance.ShadeLayer.Hide(gameObject);
		OpeningAnim.Close(false);
		
		ItemTooltip.Close();
		SkillTooltip.Close();
		
		IsOpen = false;

		ItemTooltip.gameObject.SetActive(false);
		SkillTooltip.gameObject.SetActive(false);
		
		EquipmentMenu.SetSelecting(false);
		SkillMenu.SetSelecting(false);
		BaseSkillMenu.SetSelecting(false);
		FoodMenu.SetSelecting(false);
		
		monsterVisuals.Disable();
		
		IngameMenuController.Instance.ReturnFromSubmenu();
	}

	/// <summary>
	/// Clears the skill lists and tempSkills first, because skill entries are added anew on every
	/// call, whereas equipment and food reuse the fixed rows.
	/// </summary>
	protected void SetMonster(Monster monster)
    {
		this.monster = monster;
		tempSkills.Clear();
		SkillMenu.Clear();
		BaseSkillMenu.Clear();
		BaseStatsView.DisplayBaseStats(monster);
		
		Level.text = "Lvl " + monster.Level;
		// Fills the bar by the fraction of experience gained, clamped to the 0–1 range; 50 of 200
		// gives a scale of 0.25.
		ExpBar.scale = new Vector3(Mathf.Clamp01(((float)monster.CurrentExp / monster.ExpNeeded)), 1, 1);
		
		CurrentAttack.text = monster.CurrentStats.attack.ToString();
		CurrentMagic.text = monster.CurrentStats.magic.ToString();
		CurrentDefense.text = monster.CurrentStats.defense.ToString();
		CurrentHealth.text = monster.CurrentStats.health.ToString();
		CurrentMana.text = monster.CurrentStats.mana.ToString();
		CurrentCritChance.text = Mathf.RoundToInt(monster.CurrentStats.critChance * 100).ToString() + "%";
		CurrentCritDmg.text = "+" + Mathf.RoundToInt(monster.CurrentStats.critDamage * 100).ToString() + "%";
		CurrentManaRegen.text = monster.ManaRegeneration.ToString();
		// Combines the two reductions as 1 − (1 − GetDamageReduction()) × damageReduction; with
		// 0.2 and 0.9 this is 1 − 0.8 × 0.9 = 0.28, shown as "28%".
		CurrentDamageReduction.text = Mathf.RoundToInt((1.0f - (1.0f - monster.GetDamageReduction()) * monster.CurrentStats.damageReduction) * 100).ToString() + "%";
		CurrentDodge.text = Mathf.RoundToInt(monster.CurrentStats.dodgeChance * 100).ToString() + "%";
		// The dodge value and its title are shown or hidden together, depending on the language
		// setting.
		CurrentDodge.gameObject.SetActive(!OptionsManager.Instance.IsAsianLanguage());
		DodgeTitle.gameObject.SetActive(!OptionsManager.Instance.IsAsianLanguage());

        Monster.SetSprite(monster.Sprite.Collection, monster.Sprite.spriteId);
        monsterVisuals.Init(monster, MonsterAnimator, true);
        MonsterAnimator.Library = monster.Animator.Library;
        MonsterAnimator.Play("idle");
        Monster.transform.localPosition = Utils.GetUIMonsterPosition(originalMonsterPos, monster);
        MonsterName.text = monster.GetName();
        MonsterTypes.text = monster.GetMonsterTypeString();

		hasSkills = false;
		hasFood = false;
		hasEquipment = false;
		hasBaseSkills = false;

		// Packs the non-empty equipment slots into the first rows, so slots [A, empty, B] fill
		// rows 0 and 1.
		int activeEquipments = 0;
		for (int a = 0; a < monster.Equipment.MaxEquipmentCount; a++)
		{
			if (monster.Equipment.Equipment[a] != null)
			{
				Equipment[activeEquipments].gameObject.SetActive(true);
				Equipment[activeEquipments].SetDisplayable(monster.Equipment.Equipment[a]);
				Equipment[activeEquipments].IsSelectable = true;
				activeEquipments++;
				hasEquipment = true;
			}
		}

		// Hides and disables the rows after the last filled one, up to five; this indexes
		// Equipment directly, so the list needs at least five entries.
		for (int a = activeEquipments; a < 5; a++)
		{
			Equipment[a].IsSelectable = false;
			Equipment[a].gameObject.SetActive(false);
		}

		// The first three recent meals fill the three food rows in order; rows with no meal are
		// hidden and made unselectable.
		for (int a = 0; a < 3; a++)
		{
			if (a < monster.RecentMeals.Count)
			{
				Food[a].gameObject.SetActive(true);
				Food[a].SetDisplayable(monster.RecentMeals[a]);
				Food[a].IsSelectable = true;
				hasFood = true;
			}
			else
			{
				Food[a].IsSelectable = false;
				Food[a].gameObject.SetActive(false);
			}
		}

		// Each action skill takes position 0 of list a, and its label shows the action's level.
		for (int a = 0; a < monster.SkillManager.Actions.Count; a++)
		{
			MenuListItem newItem = SkillMenu.AddDisplayable(monster.SkillManager.Actions[a], a, 0);
			newItem.GetComponent<StatusSkillMenuItem>().Text.text = monster.SkillManager.Actions[a].GetActionLevel().ToString();
			hasSkills = true;
		}

		int skillMenuIndex = 0;
		foreach (var skill in monster.SkillManager.Passives)
		{
			// Base skills and the light and dark skills are left out here. Of the stat-improving
			// passives, only the mana regeneration ones are listed.
			if (!monster.SkillManager.BaseSkills.Contains(skill.gameObject)
			&& monster.SkillManager.LightSkill != skill.gameObject
			&& monster.SkillManager.DarkSkill != skill.gameObject)
			{
				if (!(skill is PassiveImproveStat) || ((PassiveImproveStat)skill).Stat == EStat.ManaRegen)
				{
					// A passive that is already listed gets a count label instead of a new entry:
					// a blank label counts as 1 and becomes "x2", and "x2" becomes "x3" by parsing
					// the character after the "x".
					bool alreadyContains = false;
					for (int b = 0; b < skillMenuIndex; b++)
					{
						if ((PassiveSkill)tempSkills[b].Displayable == skill)
						{
							int level = 1;
							if (tempSkills[b].GetComponent<StatusSkillMenuItem>().Text.text != string.Empty)
								int.TryParse(tempSkills[b].GetComponent<StatusSkillMenuItem>().Text.text.Substring(1, 1), out level);
							tempSkills[b].GetComponent<StatusSkillMenuItem>().Text.text = "x" + (level + 1);
							alreadyContains = true;
							break;
						}
					}
					
					if (!alreadyContains)
					{
						// The first 18 unique passives fill positions 1 and 2 of lists 0–8, going
						// down the column first (index 10 → list 1, position 2). From index 18 on,
						// each list takes two in a row (18 → list 9, position 1; 19 → list 9,
						// position 2).
						int listId = skillMenuIndex >= 18 ? skillMenuIndex / 2 : skillMenuIndex % 9;
						int posId = skillMenuIndex >= 18 ? (skillMenuIndex % 2) + 1 : (skillMenuIndex / 9) + 1;
						MenuListItem newItem = SkillMenu.AddDisplayable(skill, listId, posId);
						newItem.GetComponent<StatusSkillMenuItem>().Text.text = string.Empty;
						tempSkills.Add(newItem);
						skillMenuIndex++;
						hasSkills = true;
					}
				}
			}
		}

		SkillMenu.UpdateItemPositions();
		// Shifts the skill grid right by 9 per active list, stopping at 0; with 5 lists x is −86 +
		// 45 = −41.
		SkillMenu.RootElement.transform.localPosition = new Vector3(Mathf.Min(-86 + SkillMenu.ActiveListCount * 9, 0), -33, -0.1f);

		int activeBaseSkillCount = 0;
		// Only base skill objects that carry a PassiveSkill get an entry, each in its own list;
		// the shift passive, if any, is added after them.
		foreach (GameObject baseSkill in monster.SkillManager.BaseSkills)
        {
			if (baseSkill.GetComponent<PassiveSkill>() != null)
			{
				MenuListItem newItem = BaseSkillMenu.AddDisplayable(baseSkill.GetComponent<PassiveSkill>(), activeBaseSkillCount);
				newItem.GetComponent<StatusSkillMenuItem>().Text.text = string.Empty;
				hasBaseSkills = true;
				activeBaseSkillCount++;
			}
		}
		
		var shiftPassive = monster.SkillManager.GetShiftPassive();
		if (shiftPassive != null)
		{
			MenuListItem newItem = BaseSkillMenu.AddDisplayable(shiftPassive, activeBaseSkillCount);
			newItem.GetComponent<StatusSkillMenuItem>().Text.text = string.Empty;
			hasBaseSkills = true;
			activeBaseSkillCount++;
		}
		
		// Five base skill entries get a 14-wide cell instead of 18 so that they fit; the size is
		// applied to the first item of each active list.
		Vector2 itemSize = new Vector3(activeBaseSkillCount == 5 ? 14 : 18, 18);
		for (int i = 0; i < 5; i++)
		{
			if (i < BaseSkillMenu.ActiveListCount)
			{
				MenuListItem item = BaseSkillMenu.Lists[i][0];
				item.ShrinkedItemSize = itemSize;
				item.ExpandedItemSize = itemSize;
			}
		}
		BaseSkillMenu.UpdateItemPositions();
		
		// Arranges the four lists as a grid: equipment and base skills share one row, food and
		// skills the other. Lists with no content are passed as null, so navigation skips them.
		SetupMenuList(EquipmentMenu, hasBaseSkills ? BaseSkillMenu : null, hasFood ? FoodMenu : null, hasSkills ? SkillMenu : null);
		SetupMenuList(BaseSkillMenu, hasEquipment ? EquipmentMenu : null, hasSkills ? SkillMenu : null, hasFood ? FoodMenu : null);
		SetupMenuList(SkillMenu, hasFood ? FoodMenu : null, hasBaseSkills ? BaseSkillMenu : null, hasEquipment ? EquipmentMenu : null);
		SetupMenuList(FoodMenu, hasSkills ? SkillMenu : null, hasEquipment ? EquipmentMenu : null, hasBaseSkills ? BaseSkillMenu : null);
		
		// Focus goes to the first list with content, in the order equipment, base skills, skills,
		// food. If all four are empty, the equipment menu is opened anyway.
		if (hasEquipment)
		{ 
			EquipmentMenu.Open(true);
		}
		else if (hasBaseSkills)
		{
			BaseSkillMenu.Open(true);
		}
		else if (hasSkills)
		{
			SkillMenu.Open(true);
		}
		else if (hasFood)
		{
			FoodMenu.Open(true);
		}
		else
		{
			EquipmentMenu.Open(true);
		}
	}
	
	/// <summary>
	/// A null horizontal or vertical neighbour is replaced by the diagonal one for that direction,
	/// so navigation still reaches the opposite corner when an adjacent list is empty.
	/// </summary>
	protected void SetupMenuList(MenuList list, MenuList horizontalNeighbour, MenuList verticalNeighbour, MenuList diagonalNeighbour)
	{
		list.ClearConnectedHoverList();
		list.AddConnectedHoverList(horizontalNeighbour);
		list.AddConnectedHoverList(verticalNeighbour);
		list.AddConnectedHoverList(diagonalNeighbour);
		
		if (horizontalNeighbour != null)
		{
			list.ConnectedMenuLeft = horizontalNeighbour;
			list.ConnectedMenuRight = horizontalNeighbour;
		}
		else
		{
			list.ConnectedMenuLeft = diagonalNeighbour;
			list.ConnectedMenuRight = diagonalNeighbour;
		}
		    
		if (verticalNeighbour != null)
		{
			list.ConnectedMenuBottom = verticalNeighbour;
			list.ConnectedMenuTop = verticalNeighbour;
		}
		else
		{
			list.ConnectedMenuBottom = diagonalNeighbour;
			list.ConnectedMenuTop = diagonalNeighbour;
		}
	}

	
	void Update()
    {
		if (IsInteractive())
		{
			if (InputController.Instance.GetKeyDown(EInputType.LeftMonster))
			{
				SwitchMonster(true);
			}
			else if (InputController.Instance.GetKeyDown(EInputType.RightMonster))
			{
				SwitchMonster(false);
			}
		}
	}
	
	/// <summary>
	/// Ends selection in all four lists before SetMonster rebuilds them. Left asks GetNextMonster
	/// for an offset of −1, right for +1.
	/// </summary>
	protected void SwitchMonster(bool switchLeft)
	{
		EquipmentMenu.SetSelecting(false);
		BaseSkillMenu.SetSelecting(false);
		SkillMenu.SetSelecting(false);
		FoodMenu.SetSelecting(false);
		SetMonster(PlayerController.Instance.Monsters.GetNextMonster(monster, switchLeft ? -1 : 1));
		SFXController.Instance.PlaySFX(SFXController.Instance.SFXMonsterTurn);
	}
	
	protected void OnSelectionCancelled()
    {
		Close();
	}
	
	protected void OnBaseItemHovered(MenuListItem menuItem)
    {
		ItemTooltip.Open((BaseItem)menuItem.Displayable);
		SkillTooltip.Close();
	}
	
	protected void OnSkillItemHovered(MenuListItem menuItem)
    {
		SkillTooltip.Open((BaseSkill)menuItem.Displayable, monster);
		ItemTooltip.Close();
	}
	
	/// <summary>
	/// Input counts only while the menu is open and the game state allows in-game menu input; both
	/// Update and TrySwitchMonster check this.
	/// </summary>
	protected bool IsInteractive()
    {
		return IsOpen && GameStateManager.Instance.IsInputAllowed(GameStateManager.GameStates.IngameMenu);
	}
	
	/// <summary>
	/// Tries to switch desired monster.
	/// </summary>
	/// <param name="bSwitchingLeft"><c>true</c>, to switch to the left monster, <c>false</c> for the right monster.</param>
	public void TrySwitchMonster(bool bSwitchingLeft)
    {
		if (IsInteractive())
		{
			SwitchMonster(bSwitchingLeft);
		}
	}
}
