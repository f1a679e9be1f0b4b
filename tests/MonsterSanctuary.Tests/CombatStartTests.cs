using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>Shared set-up of the combat tests: the test game (as World boots it) walks into the test area's wild encounter (two
/// level-12 test monsters), and the fight is played with presses on the combat menu.</summary>
static class Fight
{
	public static CombatController Combat { get { return CombatController.Instance; } }

	/// <summary>Boots the test game and walks right into the wild monsters; returns with the start menu open.</summary>
	public static GameHost Encounter()
	{
		GameHost host = World.Boot();
		WalkIntoTheWildMonsters(host);
		Assert.True(RunUntil(host, () => CombatUIController.Instance.StartMenu.Menu.IsSelecting, 120));
		host.RunFrames(30);
		return host;
	}

	/// <summary>Holds Right until the combat with the test area's wild monsters starts.</summary>
	public static void WalkIntoTheWildMonsters(GameHost host)
	{
		Rewired.ReInput.Feed.Press("Horizontal", 1f);
		bool met = RunUntil(host, () => GameStateManager.Instance.IsCombat(), 600);
		Rewired.ReInput.Feed.Release("Horizontal");
		Assert.True(met, "walking right meets the wild monsters");
	}

	/// <summary>Encounter, then Start: returns on the first monster's action menu.</summary>
	public static GameHost Start()
	{
		GameHost host = Encounter();
		host.Press("Confirm");
		Assert.True(RunUntil(host, PlayerChooses, 300), "the first player turn starts");
		return host;
	}

	public static bool PlayerChooses()
	{
		return Combat.State.IsState(CombatController.CombatStates.MonsterTurn) && Combat.IsPlayerTurn
			&& CombatUIController.Instance.Menu.MenuList.IsSelecting && !CombatUIController.Instance.Menu.MenuList.IsLocked;
	}

	public static bool Ended() { return Combat.State.CurrentState.ID >= CombatController.CombatStates.VictoryScreen; }

	/// <summary>The current monster uses the highlighted action on the highlighted target; returns when the action is over.</summary>
	public static void Act(GameHost host)
	{
		Monster actor = Combat.CurrentMonster;
		Keys(host, "Confirm", "Confirm");
		Assert.True(RunUntil(host, () => actor.FinishedTurn && (PlayerChooses() || !Combat.IsPlayerTurn || Ended()), 600));
	}

	public static void PlayerTurn(GameHost host)
	{
		while (Combat.IsPlayerTurn && !Ended())
			Act(host);
	}

	/// <summary>Presses each action for a frame, with time for the menus between.</summary>
	public static void Keys(GameHost host, params string[] actions)
	{
		foreach (string action in actions)
		{
			host.Press(action);
			host.RunFrames(10);
		}
	}

	/// <summary>A skill prefab: a one-second BaseAction plus the modifiers (set up by the caller).</summary>
	public static GameObject Skill(string name, ETargetType target, int mana, params Type[] modifiers)
	{
		GameObject go = EngineLoop.BuildAsset(() => Blueprint.Build(name, new[] { typeof(BaseAction) }.Concat(modifiers).ToArray()));
		BaseAction action = go.GetComponent<BaseAction>();
		action.Name = name;
		action.TargetType = target;
		action.Mana = mana;
		action.Duration = 1f;
		return go;
	}

	/// <summary>Runs frames (pressing the action each frame, if given) until the condition holds; false if it never does.</summary>
	public static bool RunUntil(GameHost host, Func<bool> done, int frames, string press = null)
	{
		for (int i = 0; i < frames && !done(); i++)
			if (press != null)
				host.Press(press);
			else
				host.RunFrames(1);
		return done();
	}
}

public class CombatStartTests
{
	[Fact]
	public void TouchingAWildMonsterStartsCombatAndStartSendsTheFirstThreeMonstersIn()
	{
		GameHost host = Fight.Encounter();
		MonsterManager party = PlayerController.Instance.Monsters;
		Assert.Equal(2, Fight.Combat.Enemies.Count);
		Assert.All(Fight.Combat.Enemies, e => Assert.Equal(12, e.Level));   // the area's spawn level beats the encounter's 5
		Assert.Contains("Retreat (x1)", host.ScreenText());                  // the test game's smoke bomb
		Assert.Contains("Start", host.ScreenText());
		Assert.Contains("Select Monster", host.ScreenText());
		Assert.False(CombatUIController.Instance.StartMenu.BtnRetreat.IsDisabled);

		host.Press("Confirm");
		Assert.True(Fight.RunUntil(host, Fight.PlayerChooses, 300));
		Assert.Equal(party.Active.Take(3), Fight.Combat.PlayerMonsters);
		Assert.Equal(party.Active.Skip(3), Fight.Combat.BackupPlayerMonsters);
		Assert.All(Fight.Combat.PlayerMonsters, m => Assert.True(m.gameObject.activeSelf && m.CurrentHealth == m.MaxHealth));
		Assert.Same(Fight.Combat.PlayerMonsters[0], Fight.Combat.CurrentMonster);
		host.RunFrames(10);                                                  // the menu and its tooltip slid in
		Assert.Contains("Strike", host.ScreenText());
		Fight.Keys(host, "Confirm");                                         // Strike's target: its info slides in
		Assert.Contains(host.ScreenText(), t => t.StartsWith("Level "));
		Fight.Keys(host, "Cancel");
		Assert.DoesNotContain(host.ScreenText(), t => t.StartsWith("Level "));   // and off the screen
		World.NoExceptions(host);
	}

	[Fact]
	public void AfterTheSanctuaryShiftAnEncounterOfTwoStartsAndIsRemembered()
	{
		GameHost host = World.Boot(h => ProgressManager.Instance.SetBool("SanctuaryShifted"));   // shifted before the area spawns its monsters
		Fight.WalkIntoTheWildMonsters(host);
		Assert.True(Fight.RunUntil(host, () => CombatUIController.Instance.StartMenu.Menu.IsSelecting, 120));
		Assert.Equal(2, Fight.Combat.Enemies.Count);
		EncounterShiftData shifts;
		Assert.True(ProgressManager.Instance.GetRecentEncounter(GameController.Instance.CurrentSceneName, Fight.Combat.CurrentEncounter.ID, out shifts));
		Assert.Equal((int)EShift.Normal, shifts.Monster3Shift);   // no third monster
		World.NoExceptions(host);
	}
}
