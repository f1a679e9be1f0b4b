using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class KeeperBattleTests
{
	[Fact]
	public void AKeeperBattleLetsThePlayerPickThreeBringsInBackupsAndCanBeForfeited()
	{
		GameHost host = World.Boot();
		MonsterEncounter keeper = Keeper(host);
		CombatController combat = Fight.Combat;
		Assert.Equal(3, combat.BackupEnemies.Count);
		Fight.Keys(host, "Down", "Confirm", "Down", "Confirm", "Up", "Up", "Confirm");     // second, third, then first
		Assert.True(Fight.RunUntil(host, Fight.PlayerChooses, 300));
		List<Monster> active = PlayerController.Instance.Monsters.Active;
		Assert.Equal(new[] { active[1], active[2], active[0] }, combat.PlayerMonsters);

		Monster doomed = combat.Enemies[0], backup = combat.BackupEnemies[0];
		doomed.CurrentHealth = 1;
		Fight.Act(host);
		Fight.Act(host);
		Assert.False(combat.IsPlayerTurn, "on a keeper's first turn only two monsters act");
		Assert.True(Fight.RunUntil(host, Fight.PlayerChooses, 900));
		Assert.Same(backup, combat.Enemies[0]);
		Assert.Contains(doomed, combat.DeadEnemies);

		Fight.Keys(host, "Left", "Down", "Down", "Down", "Down");
		Assert.Same(combat.DefaultActions[4].GetComponent<BaseAction>(), CombatUIController.Instance.Menu.MenuList.CurrentSelected.Displayable);
		Fight.Keys(host, "Confirm");
		host.RunFrames(20);
		Fight.Keys(host, "Confirm");                             // "Forfeit Battle?" yes
		Assert.True(Fight.RunUntil(host, () => GameStateManager.Instance.IsExploring(), 200));
		Assert.False(combat.WonCombat || keeper.IsCompleted);
		Fight.WalkIntoTheWildMonsters(host);
		Assert.True(Fight.RunUntil(host, () => CombatUIController.Instance.StartMenu.Menu.IsSelecting, 120));
		host.RunFrames(30);                                             // the summaries slid in
		Assert.Equal(6, host.ScreenText().Count(t => t == "Lvl 10"));   // the party's six: none of the keeper's (level 10 too) stays listed
		World.NoExceptions(host);
	}

	[Fact]
	public void APotionHealsASwitchBringsInABackupAndASmokeBombRetreatsWithoutLosingGold()
	{
		GameHost host = Fight.Encounter();
		Assert.Contains("Lvl 12", host.ScreenText());                                // the enemies' start summaries
		CombatController combat = Fight.Combat;
		InventoryManager inventory = PlayerController.Instance.Inventory;
		CombatConsumable potion = InventoryTests.Held<CombatConsumable>(host, "Test Potion");
		CombatConsumable bomb = InventoryTests.Held<CombatConsumable>(host, "Test Smoke Bomb");   // listed first: the newest item comes first
		host.Press("Confirm");
		Assert.True(Fight.RunUntil(host, Fight.PlayerChooses, 300));
		Monster first = combat.PlayerMonsters[0];
		first.CurrentHealth = 1;
		Fight.Keys(host, "Left", "Down", "Confirm", "Down", "Confirm", "Confirm");   // Item, the potion, on the first ally
		Assert.True(Fight.RunUntil(host, () => first.FinishedTurn && Fight.PlayerChooses(), 300));
		Assert.True(first.CurrentHealth > 1);
		Assert.Equal(0, inventory.GetItemQuantity(potion));

		Monster second = combat.CurrentMonster;
		Fight.Keys(host, "Left", "Down", "Down", "Down", "Confirm");                 // Switch: the backups to choose from
		Monster backup = CombatUIController.Instance.StartMenu.MonsterMenu.CurrentSelected.GetComponent<MonsterStartCombatSummary>().Monster;
		Fight.Keys(host, "Confirm");
		Assert.True(Fight.RunUntil(host, Fight.PlayerChooses, 300));
		Assert.Same(backup, combat.PlayerMonsters[1]);
		Assert.Contains(second, combat.BackupPlayerMonsters);

		int gold = PlayerController.Instance.Gold;
		Fight.Keys(host, "Left", "Down", "Confirm", "Confirm");                      // Item, the smoke bomb
		host.RunFrames(20);
		Assert.Contains("Consumable", host.ScreenText());                            // the item tooltip
		Assert.Contains(host.ScreenText(), t => t.StartsWith("Combo: "));
		Fight.Keys(host, "Confirm");                                                 // "Use Smoke Bomb to retreat?" yes
		Assert.True(Fight.RunUntil(host, () => GameStateManager.Instance.IsExploring(), 300));
		Assert.DoesNotContain(host.ScreenText(), t => t == "Lvl 12" || t == "Consumable" || t.StartsWith("Combo: "));   // all slid off the screen
		Assert.Equal(0, inventory.GetItemQuantity(bomb));
		Assert.Equal(gold, PlayerController.Instance.Gold);
		Assert.Equal(2, GameController.Instance.EnemiesSpawned.Count(e => e != null && !e.IsDead()));
		World.NoExceptions(host);
	}

	[Fact]
	public void ConfirmPressedAlsoWhileMonstersActBringsInEachBackupAndEndsTheBattle()
	{
		GameHost host = World.Boot();
		Keeper(host);
		CombatController combat = Fight.Combat;
		Fight.Keys(host, "Confirm", "Down", "Confirm", "Down", "Confirm");
		Assert.True(Fight.RunUntil(host, Fight.PlayerChooses, 300));
		foreach (Monster monster in combat.PlayerMonsters.Concat(combat.Enemies).Concat(combat.BackupEnemies))
			monster.CurrentHealth = 1;                           // each blow fells: the keeper's three fell all of the player's three
		for (int i = 0; i < 300 && !GameStateManager.Instance.IsExploring(); i++)
		{
			host.Press("Confirm");                               // every 20 frames, whoever acts
			host.RunFrames(19);
		}
		Assert.True(GameStateManager.Instance.IsExploring());
		Assert.Empty(combat.BackupPlayerMonsters);               // each backup was chosen in turn
		World.NoExceptions(host);
	}

	/// <summary>Six level-10 keeper monsters next to the player, their battle started as a script's StartCombatAction does;
	/// returns with the choice of the team open.</summary>
	static MonsterEncounter Keeper(GameHost host)
	{
		MonsterEncounter keeper = JobKit.Encounter(EEncounterType.KeeperBattleChallenge, e =>
		{
			e.transform.position = new Vector3(160f, 40f, 0f);
			for (int i = 0; i < 6; i++)
				e.gameObject.AddComponent<NPCKeeperMonster>().MonsterPrefab = host.Content.Monsters[3 + i];
		});
		host.RunFrames(2);
		keeper.StartCombat();
		Assert.True(Fight.RunUntil(host, () => CombatUIController.Instance.StartMenu.MonsterMenu.IsSelecting, 200));
		return keeper;
	}
}
