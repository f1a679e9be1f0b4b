using System;
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

/// <summary>Shared set-up of the challenge, arena, skill, equipment, inventory and evolution tests (in the test game that World
/// boots: six active monsters, three more inactive): objects and item prefabs made for a test, and menu presses.</summary>
static class JobKit
{
	/// <summary>A scene object at the position carrying T, set up, then woken.</summary>
	public static T Put<T>(Vector3 position, Action<T> setup) where T : Component
	{
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		go.transform.position = position;
		T c = Blueprint.Add<T>(go);
		setup(c);
		go.SetActive(true);
		return c;
	}

	/// <summary>A prefab asset (an item, a skill) carrying T with the ID, set up.</summary>
	public static T Asset<T>(int id, Action<T> setup) where T : Referenceable
	{
		return EngineLoop.BuildAsset(() =>
		{
			T c = Blueprint.Add<T>(new GameObject(typeof(T).Name + id));
			c.ID = id;
			setup(c);
			return c;
		});
	}

	/// <summary>An encounter the challenges fill and start themselves (no monsters of its own, no auto start).</summary>
	public static MonsterEncounter Encounter(EEncounterType type, Action<MonsterEncounter> setup = null)
	{
		return Put<MonsterEncounter>(new Vector3(300f, 40f), e =>
		{
			e.EncounterType = type;
			e.AutoStart = false;
			e.VariableLevel = false;
			e.PredefinedMonsters = new MonsterEncounter.EncounterConfig { Monster = new GameObject[0] };
			if (setup != null)
				setup(e);
		});
	}

	/// <summary>Opens the in-game menu (Menu key) and its entry (0 Inventory, 1 Equipment, 2 Skills), for the first monster of
	/// the party if the entry asks for one.</summary>
	public static void Menu(GameHost host, int entry)
	{
		Press(host, "Menu");
		for (int i = 0; i < entry; i++)
			Press(host, "Down");
		Press(host, "Confirm");
		if (entry > 0)
			Press(host, "Confirm");
	}

	public static void Press(GameHost host, string action, int frames = 30)
	{
		host.Press(action);
		host.RunFrames(frames);
	}

	public static List<string> Names(List<Monster> monsters) { return monsters.ConvertAll(m => m.Name); }
}

public class ChallengeTests
{
	/// <summary>A trainer offering two keeper teams (Testlings 2-7 at level 20, then 3-8 at 21), each rewarding two Test Materials.</summary>
	static DuelChallengeNPC Duelist(GameHost host)
	{
		var npc = JobKit.Put<DuelChallengeNPC>(new Vector3(240f, 40f), n =>
		{
			Blueprint.Add<NPC>(n.gameObject);
			Blueprint.Add<tk2dSprite>(n.gameObject);
			n.Challenges = new List<DuelChallengeNPC.Challenge>();
		});
		for (int c = 0; c < 2; c++)
		{
			MonsterEncounter team = JobKit.Encounter(EEncounterType.KeeperBattleChallenge, e =>
			{
				e.Trainer = npc.GetComponent<NPC>();
				for (int i = 0; i < 6; i++)
				{
					var keeperMonster = e.gameObject.AddComponent<NPCKeeperMonster>();
					keeperMonster.MonsterPrefab = host.Content.Monsters[1 + c + i];
					keeperMonster.Level = 20 + c;
				}
			});
			npc.Challenges.Add(new DuelChallengeNPC.Challenge { Title = "Team " + c, VariableName = "DuelTeam" + c, Encounter = team.gameObject, Reward = host.Content.Reward, Quantity = 2 });
		}
		return npc;
	}

	/// <summary>Shows each line of dialogue at once (first Confirm), then goes on (second).</summary>
	static void Read(GameHost host, int lines)
	{
		for (int i = 0; i < 2 * lines; i++)
			JobKit.Press(host, "Confirm", 10);
	}

	[Fact]
	public void DuelMenuStartsTheChosenKeeperTeamAndKeepsLaterTeamsLocked()
	{
		GameHost host = World.Boot();
		DuelChallengeNPC npc = Duelist(host);
		MenuList menu = UIController.Instance.DuelChallenge.MenuList;

		npc.Open();   // what the NPC's DuelChallengeAction script node calls
		host.RunFrames(30);
		Assert.Equal(new[] { "Team 0", "Team 1" }, host.ScreenText().FindAll(t => t.StartsWith("Team")));
		Assert.True(menu.Lists[0][1].IsDisabled, "a challenge opens only after the one before it is won");
		JobKit.Press(host, "Confirm", 90);

		CombatController cc = CombatController.Instance;
		Assert.Equal(GameStateManager.GameStates.Combat, GameStateManager.Instance.State.CurrentState.ID);
		Assert.Same(npc.Challenges[0].Encounter.GetComponent<MonsterEncounter>(), cc.CurrentEncounter);
		Assert.Equal(new[] { "Testling 2", "Testling 3", "Testling 4" }, JobKit.Names(cc.Enemies));
		Assert.Equal(new[] { "Testling 5", "Testling 6", "Testling 7" }, JobKit.Names(cc.BackupEnemies));
		Assert.All(cc.Enemies, m => Assert.Equal(20, m.Level));
		World.NoExceptions(host);
	}

	[Fact]
	public void AWonDuelGivesItsRewardAndUnlocksTheNextTeam()
	{
		GameHost host = World.Boot();
		DuelChallengeNPC npc = Duelist(host);
		BaseItem reward = host.Content.Reward.GetComponent<BaseItem>();

		npc.OnEncounterCompleted(true);   // what the end of the won fight (CombatController.CleanupCombat) hands the trainer
		Read(host, 2);                    // "You defeated my Monster team! ...", "... take your reward"
		Assert.True(ProgressManager.Instance.GetBool("DuelTeam0"));
		Assert.Equal(2, World.Player.Inventory.GetItemQuantity(reward));
		JobKit.Press(host, "Confirm");    // the treasure popup
		npc.Open();
		host.RunFrames(30);
		Assert.False(UIController.Instance.DuelChallenge.MenuList.Lists[0][1].IsDisabled);
		World.NoExceptions(host);
	}

	[Fact]
	public void ChampionChallengeRefightsABeatenChampionWithItsEncounterMonsters()
	{
		GameHost host = World.Boot();
		List<GameObject> monsters = host.Content.Monsters;
		Monster champion = monsters[8].GetComponent<Monster>();
		PassiveChampion passive = JobKit.Asset<PassiveChampion>(5001, p =>
		{
			p.EncounterLevel = 30;
			p.EncounterMonsters = new List<GameObject> { monsters[3], monsters[8], monsters[4] };
		});
		champion.GetComponent<SkillManager>().ChampionSkills = new List<GameObject> { passive.gameObject };
		ProgressManager.Instance.ChampionKilled(champion, 3, 1500);
		MonsterEncounter encounter = JobKit.Encounter(EEncounterType.ChampionChallenge);

		UIController.Instance.ChampionChallenge.Open(encounter);
		host.RunFrames(30);
		JobKit.Press(host, "Confirm");       // the champion
		JobKit.Press(host, "Confirm", 90);   // "Challenge Testling 9?"

		CombatController cc = CombatController.Instance;
		Assert.Same(encounter, cc.CurrentEncounter);
		Assert.Equal(new[] { "Testling 4", "Testling 9", "Testling 5" }, JobKit.Names(cc.Enemies));
		Assert.All(cc.Enemies, m => Assert.Equal(30, m.Level));
		Assert.True(cc.Enemies[1].IsChampion);
		World.NoExceptions(host);
	}
}
