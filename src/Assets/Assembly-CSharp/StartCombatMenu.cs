/*
 * Runs the screen shown before and during combat where the player picks which active monsters
 * fight. Open lays out both lineups and then shows either the start/select/retreat menu or, in
 * keeper battles, direct monster selection. If the game state is not yet Combat, it sets
 * delayedOpen and Update finishes the opening later. The same summaries and MonsterMenu are reused
 * mid-battle by OpenBackupSelect for choosing a backup or switch monster. selectedMonsterCount
 * counts the player summaries holding selection indices 0, 1, 2 in pick order. StartCombat turns
 * those indices into CombatController's player and backup lists, and online it waits for the
 * opponent before closing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StartCombatMenu : MonoBehaviour
{
	public bool IsBackupSelect { get; protected set; }

	public bool IsSwitchSelect { get; protected set; }

	public bool IsOpen { get; protected set; }

	public void Open()
	{
		// Close compares against this value, so options are saved only when the combat speed
		// changed while the menu was open.
		this.combatSpeedOnOpen = OptionsManager.Instance.OptionsData.CombatSpeed;
		// Reset so the next StartCombat rebuilds the player lists once for this opening.
		this.addedMonsters = false;
		if (CombatController.Instance.CurrentEncounter.Trainer != null)
		{
			ScriptOwner trainerScriptOwner = CombatController.Instance.CurrentEncounter.Trainer.GetComponent<ScriptOwner>();
			if (trainerScriptOwner != null)
			{
				trainerScriptOwner.StartCombatScreen();
			}
		}
		ScriptOwner encounterScriptOwner = CombatController.Instance.CurrentEncounter.GetComponent<ScriptOwner>();
		if (encounterScriptOwner != null)
		{
			encounterScriptOwner.StartCombatScreen();
		}
		base.gameObject.SetActive(true);
		this.StartOnlineContainer.SetActive(CombatController.Instance.CurrentEncounter.IsOnlineBattle);
		// Starts from zero because SetDefaultMonsters and selection calls number monsters from
		// this counter.
		this.selectedMonsterCount = 0;
		// Keeper battles hide the main menu and go straight to monster selection after 0.2s, or
		// later through delayedOpen once the game state reaches Combat.
		if (CombatController.Instance.CurrentEncounter.IsKeeperBattle)
		{
			this.Menu.gameObject.SetActive(false);
			if (GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Combat))
			{
				Timer.StartTimer(base.gameObject, 0.2f, new Timer.TimeoutFunction(this.StartMonsterSelection), false);
			}
			else
			{
				this.delayedOpen = true;
			}
			// In keeper battles the VS sprite sits at x 0, between the two sides.
			this.VSSprite.transform.localPosition = Utils.VectorChangeX(this.VSOriginPos, 0f);
			// Player side first, then opponent; each call fills its own six summaries.
			this.SetupKeeperMonsters(false);
			this.SetupKeeperMonsters(true);
			if (CombatController.Instance.CurrentEncounter.IsOnlineBattle)
			{
				this.StartOnlineTitle.text = ((!MultiplayerController.Instance.IsStartingPlayer) ? Utils.LOCA("Opponent gets first turn!", ELoca.UI) : Utils.LOCA("You get first turn!", ELoca.UI));
				CombatUIController.Instance.TurnTimer.StartMonsterSelection();
			}
		}
		else
		{
			// The menu is put on the side given by Direction: with an origin x of -200, Direction
			// 1 gives 200 and Direction -1 gives -200.
			this.Menu.transform.localPosition = Utils.VectorChangeX(this.MenuOriginPos, Mathf.Abs(this.MenuOriginPos.x) * (float)CombatController.Instance.Direction);
			// Called after moving the menu so its opening animation starts from the new position.
			this.Menu.OpeningAnim.UpdateOriginalRootPos();
			if (GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Combat))
			{
				this.Menu.Open(true, 0.2f);
			}
			else
			{
				this.Menu.gameObject.SetActive(false);
				this.delayedOpen = true;
			}
			this.VSSprite.transform.localPosition = Utils.VectorChangeX(this.VSOriginPos, Mathf.Abs(this.VSOriginPos.x) * (float)CombatController.Instance.Direction);
			this.SetupNormalMonsters();
			this.SetDefaultMonsters();
		}
		// The sprite starts flattened to height 0 and stretches to normal size over 0.1s after a
		// 0.2s delay.
		this.VSSprite.transform.localScale = new Vector2(4f, 0f);
		ScaleTween.StartTween(this.VSSprite.gameObject, new Vector2(4f, 0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.2f);
		GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMonsterTurn, 1f, 1f);
		this.IsOpen = true;
		if (CombatController.Instance.CurrentEncounter.EncounterType == EEncounterType.InfinityArena)
		{
			this.BtnRetreat.Text.text = Utils.LOCA("End Infinity Arena", ELoca.UI);
			// In the Infinity Arena this button ends the run instead of retreating; it is disabled
			// when CurrentLevel equals 10.
			this.BtnRetreat.SetDisabled(CombatController.Instance.InfinityArenaNPC.CurrentLevel == 10);
		}
		else
		{
			// A retreat needs a smoke bomb, so the label shows the count, e.g. "Retreat (x2)". The
			// button is disabled at zero or when the encounter forbids retreating.
			int smokeBombCount = 0;
			InventoryItem smokeBombs = PlayerController.Instance.Inventory.GetSmokeBombs();
			if (smokeBombs != null)
			{
				smokeBombCount = smokeBombs.Quantity;
			}
			this.BtnRetreat.Text.text = string.Concat(new object[]
			{
				Utils.LOCA("Retreat", ELoca.UI),
				" (x",
				smokeBombCount,
				")"
			});
			this.BtnRetreat.SetDisabled(!CombatController.Instance.CurrentEncounter.CanRetreat || smokeBombCount == 0);
		}
	}

	private void SetupNormalMonsters()
	{
		// Non-keeper layout: enemy slots 0–2 show enemies numbered by slot and slots 3–5 are
		// hidden. Each summary's animation is delayed by 0.05s per slot, and enemies face opposite
		// to Direction.
		for (int i = 0; i < 6; i++)
		{
			if (i >= 3)
			{
				this.Enemies[i].gameObject.SetActive(false);
			}
			else if (i < CombatController.Instance.Enemies.Count)
			{
				this.Enemies[i].SetMonster(CombatController.Instance.Enemies[i], (float)i * 0.05f, -CombatController.Instance.Direction);
				this.Enemies[i].SetSelected(i);
			}
			else
			{
				this.Enemies[i].SetMonster(null, (float)i * 0.05f, -CombatController.Instance.Direction);
				this.Enemies[i].SetSelected(-1);
			}
		}
		// All six player slots show the party's active monsters; empty slots cannot be picked.
		for (int j = 0; j < 6; j++)
		{
			Monster activeMonster = PlayerController.Instance.Monsters.GetActiveMonster(j);
			this.Monsters[j].SetMonster(activeMonster, (float)j * 0.05f, CombatController.Instance.Direction);
			this.Monsters[j].MenuItem.IsSelectable = (activeMonster != null);
		}
	}

	private void SetupKeeperMonsters(bool isOpponent)
	{
		// Slots 0–2 come from the main list and slots 3–5 from the backup list, read from
		// backupStartIndex onward.
		List<Monster> mainMonsters = (!isOpponent) ? CombatController.Instance.PlayerMonsters : CombatController.Instance.Enemies;
		List<Monster> backupMonsters = null;
		if (isOpponent)
		{
			if (CombatController.Instance.CurrentEncounter.IsKeeperBattle)
			{
				backupMonsters = CombatController.Instance.BackupEnemies;
			}
		}
		else
		{
			backupMonsters = CombatController.Instance.BackupPlayerMonsters;
		}
		List<MonsterStartCombatSummary> summaries = (!isOpponent) ? this.Monsters : this.Enemies;
		int backupStartIndex = 0;
		bool isIntro = CombatController.Instance.State.IsState(CombatController.CombatStates.Intro);
		int direction = (!isOpponent) ? CombatController.Instance.Direction : (-CombatController.Instance.Direction);
		// During the combat intro, the player side reads the party's Active list for both ranges,
		// so slots 3–5 show Active[3..5]. An online opponent reads Enemies from index 3 for its
		// backups.
		if (isIntro)
		{
			if (isOpponent)
			{
				if (CombatController.Instance.CurrentEncounter.IsOnlineBattle)
				{
					backupMonsters = mainMonsters;
					backupStartIndex = 3;
				}
			}
			else
			{
				mainMonsters = PlayerController.Instance.Monsters.Active;
				backupMonsters = PlayerController.Instance.Monsters.Active;
				backupStartIndex = 3;
			}
		}
		int slotIndex = 0;
		for (int i = 0; i < 6; i++)
		{
			Monster monster;
			if (i < 3)
			{
				if (i >= mainMonsters.Count)
				{
					break;
				}
				monster = mainMonsters[i];
			}
			else
			{
				// The first clause stops the opponent after three slots outside keeper battles,
				// which also keeps a null backupMonsters from being read. The second stops when
				// backups run out.
				if ((isOpponent && !CombatController.Instance.CurrentEncounter.IsKeeperBattle) || backupMonsters.Count <= i - 3 + backupStartIndex)
				{
					break;
				}
				monster = backupMonsters[i - 3 + backupStartIndex];
			}
			if (!monster.IsDead())
			{
				summaries[slotIndex].SetMonster(monster, (float)slotIndex * 0.05f, direction);
				// Marks the monster being switched out during a switch selection.
				if (this.IsSwitchSelect && monster == CombatController.Instance.CurrentMonster)
				{
					summaries[slotIndex].SwitchSign.SetActive(true);
				}
				if (!isOpponent)
				{
					if (isIntro)
					{
						summaries[slotIndex].MenuItem.IsSelectable = true;
						summaries[slotIndex].SetSelected(-1);
					}
					else
					{
						// After the intro, the fighting monsters in slots 0–2 show their slot as a
						// fixed selection and cannot be picked; only backups in slots 3–5 can.
						summaries[slotIndex].MenuItem.IsSelectable = (i >= 3);
						summaries[slotIndex].SetSelected((i >= 3) ? -1 : slotIndex);
					}
				}
				else
				{
					summaries[slotIndex].SetSelected(-1);
				}
			}
			else
			{
				summaries[i].SetMonster(null, (float)i * 0.05f, direction);
				summaries[i].SetSelected(-1);
				summaries[i].MenuItem.IsSelectable = false;
			}
			slotIndex++;
		}
		// Clears every slot after the last one filled, so old monsters from an earlier layout are
		// not left on screen.
		if (!isOpponent || CombatController.Instance.CurrentEncounter.IsKeeperBattle)
		{
			for (int j = slotIndex; j < 6; j++)
			{
				summaries[j].SetMonster(null, (float)j * 0.05f, direction);
				summaries[j].SetSelected(-1);
				summaries[j].MenuItem.IsSelectable = false;
			}
		}
	}

	/// <summary>
	/// Reused mid-battle: isSwitchSelect false picks a backup to replace a dead monster, true picks
	/// a monster to switch with the current one.
	/// </summary>
	public void OpenBackupSelect(bool isSwitchSelect)
	{
		this.IsBackupSelect = !isSwitchSelect;
		this.IsSwitchSelect = isSwitchSelect;
		CombatUIController.Instance.PlayerBackupMonsters.SetVisible(false);
		CombatUIController.Instance.EnemyBackupMonsters.SetVisible(false);
		CombatUIController.Instance.ComboView.Hide(false);
		this.IsOpen = true;
		if (isSwitchSelect)
		{
			// A switch only shows the timer text, while a backup selection restarts the 30s
			// selection countdown.
			CombatUIController.Instance.TurnTimer.SetTurnTimerVisible(true);
		}
		else
		{
			CombatUIController.Instance.TurnTimer.StartMonsterSelection();
		}
		this.SetupKeeperMonsters(false);
		this.SetupKeeperMonsters(true);
		this.MonsterMenu.Open(true, 0f);
		this.MonsterMenu.SelectList(1, false, -1);
		CombatUIController.Instance.TurnTitle.Hide();
	}

	/// <summary>
	/// Undoes OpenBackupSelect. The backup bars come back only in keeper battles, and the timer is
	/// hidden or closed to match how it was opened.
	/// </summary>
	public void CloseBackupSelect()
	{
		if (CombatController.Instance.CurrentEncounter.IsKeeperBattle)
		{
			CombatUIController.Instance.PlayerBackupMonsters.SetVisible(true);
			CombatUIController.Instance.EnemyBackupMonsters.SetVisible(true);
		}
		if (this.IsSwitchSelect)
		{
			CombatUIController.Instance.TurnTimer.SetTurnTimerVisible(false);
		}
		else
		{
			CombatUIController.Instance.TurnTimer.Close();
		}
		CombatUIController.Instance.ComboView.Show();
		this.IsOpen = false;
		this.IsBackupSelect = false;
		this.IsSwitchSelect = false;
		this.MonsterMenu.Close(true, false);
		foreach (MonsterStartCombatSummary monsterStartCombatSummary in this.Monsters)
		{
			monsterStartCombatSummary.Close();
		}
		foreach (MonsterStartCombatSummary enemySummary in this.Enemies)
		{
			enemySummary.Close();
		}
		ScaleTween.StartTween(this.VSSprite.gameObject, Vector2.one, new Vector2(4f, 0f), 0.1f, ScaleTween.Type.Linear, 0f);
	}

	private void Update()
	{
		// Online, StartCombat first shows the waiting panel; once the opponent's start arrives it
		// is called again to finish.
		if (this.WaitForOponnent.activeSelf && MultiplayerController.Instance.ReceivedCombatStart)
		{
			this.StartCombat();
		}
		// Completes an opening deferred by Open, but only once the game state is Combat and no
		// backup or switch selection is active.
		if (this.delayedOpen && GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Combat) && !this.IsBackupSelect && !this.IsSwitchSelect)
		{
			if (CombatController.Instance.CurrentEncounter.IsKeeperBattle)
			{
				this.StartMonsterSelection();
			}
			else
			{
				this.Menu.Open(true, 0f);
			}
			this.delayedOpen = false;
		}
		if (this.IsOpen && CombatController.Instance.RequestedToCancelCombat)
		{
			CombatController.Instance.CancelCombatExecute();
		}
	}

	/// <summary>
	/// Gives the first three occupied slots indices 0, 1, 2 in slot order and clears the rest. This
	/// relies on selectedMonsterCount being 0 beforehand.
	/// </summary>
	protected void SetDefaultMonsters()
	{
		for (int i = 0; i < this.Monsters.Count; i++)
		{
			if (i < 3 && this.Monsters[i].Monster != null)
			{
				this.SelectMonster(this.Monsters[i]);
			}
			else
			{
				this.Monsters[i].SetSelected(-1);
			}
		}
	}

	private void SelectMonster(MonsterStartCombatSummary monster)
	{
		// The new index equals the number already picked, so monsters are numbered in the order
		// chosen.
		monster.SetSelected(this.selectedMonsterCount);
		this.selectedMonsterCount++;
	}

	private void UnselectMonster(MonsterStartCombatSummary monster)
	{
		monster.SetSelected(-1);
		this.selectedMonsterCount--;
	}

	private void Awake()
	{
		this.MenuOriginPos = this.Menu.transform.localPosition;
		this.VSOriginPos = this.VSSprite.transform.localPosition;
	}

	private void Start()
	{
		// Item order in the main menu is Start, Select Monster, Retreat.
		this.Menu.AddMenuItem(this.BtnStart, -1);
		this.Menu.AddMenuItem(this.BtnSelectMonster, -1);
		this.Menu.AddMenuItem(this.BtnRetreat, -1);
		this.Menu.OnItemSelected = new MenuList.ItemSelectedFunction(this.MenuItemSelected);
		for (int i = 0; i < 6; i++)
		{
			this.MonsterMenu.AddMenuItem(this.Monsters[i].MenuItem, -1);
		}
		this.MonsterMenu.OnItemSelected = new MenuList.ItemSelectedFunction(this.MonsterSelected);
		this.MonsterMenu.OnSelectionCancelled = new MenuList.SelectionCancelledFunction(this.MonsterSelectionCancelled);
		this.MonsterMenu.OnItemHovered = new MenuList.ItemHoveredFunction(this.MonsterHovered);
		this.MonsterMenu.SelectionView.UseRecursiveColorTween = false;
		this.WaitForOponnent.SetActive(false);
		// The menu stays hidden until Open activates it.
		base.gameObject.SetActive(false);
	}

	private void MenuItemSelected(MenuListItem item)
	{
		if (item == this.BtnStart)
		{
			this.StartCombat();
		}
		else if (item == this.BtnSelectMonster)
		{
			this.StartMonsterSelection();
		}
		else if (item == this.BtnRetreat)
		{
			if (CombatController.Instance.CurrentEncounter.EncounterType == EEncounterType.InfinityArena)
			{
				// Leaving the Infinity Arena counts as a loss and ends the combat immediately.
				CombatController.Instance.WonCombat = false;
				CombatController.Instance.OnEndCombatFinished();
				this.Close();
			}
			else
			{
				// Locks the menu so no other option can be chosen while the retreat request is
				// handled.
				this.Menu.SetLocked(true);
				CombatController.Instance.RequestRetreat();
			}
		}
	}

	private void StartCombat()
	{
		// addedMonsters makes the list building and online start message happen once, even when
		// Update calls this again.
		if (!this.addedMonsters)
		{
			this.addedMonsters = true;
			CombatController.Instance.PlayerMonsters.Clear();
			// Builds PlayerMonsters in selection order. If slots 0, 1, 2 hold indices 2, 0, 1, the
			// list becomes slot 1, slot 2, slot 0. An index no summary holds adds nothing.
			int combatMonsterCount = Mathf.Min(3, PlayerController.Instance.Monsters.Active.Count);
			for (int i = 0; i < combatMonsterCount; i++)
			{
				foreach (MonsterStartCombatSummary monsterStartCombatSummary in this.Monsters)
				{
					if (monsterStartCombatSummary.SelectedMonsterIndex == i)
					{
						CombatController.Instance.PlayerMonsters.Add(monsterStartCombatSummary.Monster);
						break;
					}
				}
			}
			// Every occupied but unpicked player slot becomes a backup.
			foreach (MonsterStartCombatSummary playerSummary in this.Monsters)
			{
				if (playerSummary.SelectedMonsterIndex < 0 && playerSummary.Monster != null)
				{
					CombatController.Instance.BackupPlayerMonsters.Add(playerSummary.Monster);
				}
			}
			if (CombatController.Instance.CurrentEncounter.IsOnlineBattle)
			{
				MultiplayerController.Instance.SendCombatStart();
			}
		}
		if (CombatController.Instance.CurrentEncounter.IsOnlineBattle && !MultiplayerController.Instance.ReceivedCombatStart)
		{
			this.WaitForOponnent.SetActive(true);
		}
		else
		{
			foreach (Monster monster in CombatController.Instance.PlayerMonsters)
			{
				monster.StartCombat();
			}
			foreach (Monster backupMonster in CombatController.Instance.BackupPlayerMonsters)
			{
				backupMonster.StartCombat();
			}
			CombatController.Instance.SetupPlayerMonsters();
			if (CombatController.Instance.CurrentEncounter.IsOnlineBattle)
			{
				foreach (Monster enemyMonster in CombatController.Instance.Enemies)
				{
					enemyMonster.StartCombat();
				}
				foreach (Monster backupEnemy in CombatController.Instance.BackupEnemies)
				{
					backupEnemy.StartCombat();
				}
			}
			this.Close();
		}
	}

	public void Close()
	{
		// Stops pending timers, such as the delayed StartCombat or selection start, so they cannot
		// fire after closing.
		Timer.EndTimers(base.gameObject, false);
		this.IsOpen = false;
		this.Menu.Close(true, false);
		if (CombatController.Instance.CurrentEncounter != null && CombatController.Instance.CurrentEncounter.IsOnlineBattle)
		{
			CombatUIController.Instance.TurnTimer.Close();
		}
		if (this.MonsterMenu.IsSelecting)
		{
			this.MonsterMenu.Close(true, false);
		}
		if (this.combatSpeedOnOpen != OptionsManager.Instance.OptionsData.CombatSpeed)
		{
			SaveGameManager.Instance.SaveOptions();
		}
		foreach (MonsterStartCombatSummary monsterStartCombatSummary in this.Monsters)
		{
			monsterStartCombatSummary.Close();
		}
		foreach (MonsterStartCombatSummary enemySummary in this.Enemies)
		{
			enemySummary.Close();
		}
		ScaleTween.StartTween(this.VSSprite.gameObject, Vector2.one, new Vector2(4f, 0f), 0.1f, ScaleTween.Type.Linear, 0f);
		this.WaitForOponnent.SetActive(false);
		this.StartOnlineContainer.SetActive(false);
	}

	private void StartMonsterSelection()
	{
		// Clears every current pick so the player numbers the lineup from scratch. Each unselect
		// lowers selectedMonsterCount.
		for (int i = 0; i < this.Monsters.Count; i++)
		{
			if (this.Monsters[i].Monster != null)
			{
				if (this.Monsters[i].SelectedMonsterIndex >= 0)
				{
					this.UnselectMonster(this.Monsters[i]);
				}
			}
		}
		this.MonsterMenu.Open(true, 0f);
		// The main menu stays locked while the monster menu is open.
		this.Menu.SetLocked(true);
	}

	private void PlaySelectMonsterAnimation(MonsterStartCombatSummary monster)
	{
		ColorTween.StartTween(monster.ConfirmOverlay.gameObject, GameDefines.GrayAlpha(0.5f), GameDefines.GrayZeroA, 0.3f, ColorTween.Type.Linear, 0f, false, 0, false);
		ScaleTween.StartTween(monster.ConfirmOverlay.gameObject, new Vector2(1.5f, 1.5f), Vector2.one, 0.3f, ScaleTween.Type.Decelerated, 0f);
	}

	public void TurnTimerRunOut()
	{
		// Picks each selectable, unpicked slot in order until the monster menu closes.
		// MonsterSelected closes it after enough picks or after a backup or switch choice, which
		// ends the loop.
		foreach (MonsterStartCombatSummary monsterStartCombatSummary in this.Monsters)
		{
			if (!this.MonsterMenu.IsOpen)
			{
				break;
			}
			if (monsterStartCombatSummary.MenuItem.IsSelectable && monsterStartCombatSummary.SelectedMonsterIndex == -1)
			{
				this.MonsterSelected(monsterStartCombatSummary.MenuItem);
			}
		}
	}

	private void MonsterSelected(MenuListItem menuItem)
	{
		MonsterStartCombatSummary monsterSummary = menuItem.GetComponent<MonsterStartCombatSummary>();
		if (this.IsBackupSelect)
		{
			if (CombatController.Instance.CurrentEncounter.IsOnlineBattle)
			{
				MultiplayerController.Instance.SendSelectedBackupMonster(monsterSummary.Monster);
			}
			// The chosen backup replaces the first dead monster in PlayerMonsters.
			CombatController.Instance.MonsterEntersFromBackup(CombatController.Instance.GetFirstDeadMonster(CombatController.Instance.PlayerMonsters), monsterSummary.Monster, true, false);
			this.CloseBackupSelect();
		}
		else if (this.IsSwitchSelect)
		{
			if (CombatController.Instance.CurrentEncounter.IsOnlineBattle)
			{
				MultiplayerController.Instance.SendSelectedSwitchMonster(CombatController.Instance.CurrentMonster, monsterSummary.Monster);
			}
			// The selection UI is closed before the switch is carried out.
			this.CloseBackupSelect();
			CombatController.Instance.SwitchMonster(monsterSummary.Monster);
		}
		else if (monsterSummary.SelectedMonsterIndex >= 0)
		{
			int selectedMonsterIndex = monsterSummary.SelectedMonsterIndex;
			this.UnselectMonster(monsterSummary);
			// Removing the first pick shifts the remaining picks down by one, so indices 1 and 2
			// become 0 and 1.
			if (selectedMonsterIndex == 0)
			{
				foreach (MonsterStartCombatSummary monsterStartCombatSummary in this.Monsters)
				{
					if (monsterStartCombatSummary.SelectedMonsterIndex >= 0)
					{
						monsterStartCombatSummary.SetSelected(monsterStartCombatSummary.SelectedMonsterIndex - 1);
					}
				}
			}
		}
		else
		{
			this.SelectMonster(monsterSummary);
			this.PlaySelectMonsterAnimation(monsterSummary);
			// Selection ends at three picks or when every active monster is picked, e.g. after two
			// picks with a two-monster party. Combat starts 0.3s later, the length of the confirm
			// animation.
			if (this.selectedMonsterCount == 3 || this.selectedMonsterCount == PlayerController.Instance.Monsters.Active.Count)
			{
				this.MonsterMenu.Close(true, false);
				Timer.StartTimer(base.gameObject, 0.3f, new Timer.TimeoutFunction(this.StartCombat), false);
			}
		}
	}

	private void MonsterSelectionCancelled()
	{
		// A backup selection cannot be cancelled.
		if (this.IsBackupSelect)
		{
			return;
		}
		if (this.IsSwitchSelect)
		{
			CombatController.Instance.CancelledSwitchSelection();
			this.CloseBackupSelect();
		}
		else
		{
			if (!CombatController.Instance.CurrentEncounter.IsKeeperBattle)
			{
				// Cancel first undoes the latest pick, the one with index count−1, and keeps the
				// menu open. With nothing picked, it restores the default lineup and returns to
				// the main menu. In keeper battles cancel does nothing.
				if (this.selectedMonsterCount > 0)
				{
					using (List<MonsterStartCombatSummary>.Enumerator enumerator = this.Monsters.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							MonsterStartCombatSummary monsterStartCombatSummary = enumerator.Current;
							if (monsterStartCombatSummary.SelectedMonsterIndex == this.selectedMonsterCount - 1)
							{
								this.UnselectMonster(monsterStartCombatSummary);
								break;
							}
						}
						return;
					}
				}
				this.SetDefaultMonsters();
				this.MonsterMenu.Close(true, false);
				this.Menu.SetLocked(false);
			}
		}
	}

	private void MonsterHovered(MenuListItem menuItem)
	{
	}

	public MenuList Menu;

	public MenuList MonsterMenu;

	public MenuListItem BtnStart;

	public MenuListItem BtnSelectMonster;

	public MenuListItem BtnRetreat;

	public List<MonsterStartCombatSummary> Monsters;

	/// <summary>
	/// Open and the setup methods index six summaries in each of these lists.
	/// </summary>
	public List<MonsterStartCombatSummary> Enemies;

	public tk2dSprite VSSprite;

	public GameObject WaitForOponnent;

	public tk2dTextMesh StartOnlineTitle;

	public GameObject StartOnlineContainer;

	/// <summary>
	/// Count of player summaries currently holding a selection index; kept in step by SelectMonster
	/// and UnselectMonster.
	/// </summary>
	protected int selectedMonsterCount;

	private Vector3 MenuOriginPos;

	private int combatSpeedOnOpen;

	private bool addedMonsters;

	private Vector3 VSOriginPos;

	/// <summary>
	/// Set when Open runs before the game state is Combat; Update completes the opening and clears
	/// it.
	/// </summary>
	private bool delayedOpen;
}
