using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class IngameMenuTests
{
	static List<Monster> Active { get { return PlayerController.Instance.Monsters.Active; } }

	/// <summary>Opens the in-game menu and confirms its entry (0 Inventory ... 3 Party ... 6 Talk ... 8 Options).</summary>
	public static void Open(Host.GameHost host, int entry)
	{
		NpcStage.Press(host, "Menu");
		Assert.True(GameStateManager.Instance.State.IsState(GameStateManager.GameStates.IngameMenu));
		NpcStage.Press(host, "Down", entry);
		NpcStage.Press(host, "Confirm");
	}

	[Fact]
	public void ThePartyMenuSwapsTwoMonsters()
	{
		Host.GameHost host = World.Boot();
		Monster first = Active[0], fourth = Active[3];

		Open(host, 3);                              // Party: the first monster's summary is selected
		Assert.Superset(new HashSet<string> { "Inventory", "Equipment", "Skills", "Party", "Status", "Monster Journal", "Talk", "Map",
			"Options", "Quit" }, new HashSet<string>(host.ScreenText()));   // the menu's entries, captioned
		NpcStage.Press(host, "Confirm");
		NpcStage.Press(host, "Down");               // the summary below it: the fourth
		NpcStage.Press(host, "Confirm");
		string reserve = PlayerController.Instance.Monsters.Inactive[0].GetName();
		NpcStage.Press(host, "Down", 2);            // the first reserve monster: its tooltip
		Assert.Contains(reserve, host.ScreenText());
		NpcStage.Press(host, "Cancel");             // leave the party
		Assert.DoesNotContain(reserve, host.ScreenText());
		NpcStage.Press(host, "Cancel");             // close the menu

		Assert.Same(fourth, Active[0]);
		Assert.Same(first, Active[3]);
		Assert.True(GameStateManager.Instance.IsExploring());
		Assert.DoesNotContain(host.ScreenText(), t => t == first.GetName() || t == PlayerController.Instance.PlayerName || t == "Talk");   // nothing of the menu left
		World.NoExceptions(host);
	}

	[Fact]
	public void ALoadedTeamPresetRestoresTheSavedParty()
	{
		Host.GameHost host = World.Boot();
		var saved = new List<Monster>(Active);
		Open(host, 3);
		NpcStage.Press(host, "Up");                 // Save Team
		NpcStage.Press(host, "Confirm", 2);         // - New Team -
		Input.Type("Six\n");
		host.RunFrames(12);
		NpcStage.Press(host, "Confirm");            // "Name Six?"
		PlayerController.Instance.Monsters.SwitchMonsters(Active[0], PlayerController.Instance.Monsters.Inactive[0]);
		NpcStage.Press(host, "Right");              // Load Team
		NpcStage.Press(host, "Confirm", 3);         // Six, "Load Team?"

		Assert.Equal("Six", PlayerController.Instance.MonsterTeams.MonsterTeams[0].Name);
		Assert.Equal(saved, Active);
		World.NoExceptions(host);
	}

	[Fact]
	public void TalkListsTheViableMissionsAndRunsTheChosenOne()
	{
		Host.GameHost host = World.Boot();
		var hidden = new MissionTrigger { MissionTitle = "Hidden" };
		hidden.Then(new BoolCondition { VariableName = "Never" }).Then(new SetBoolAction { VariableName = "HiddenRan" });
		var mission = new MissionTrigger { MissionTitle = "Find the key" };
		mission.Then(new DialogueAction { Text = "The key is in the tower." });
		foreach (MissionTrigger node in new[] { hidden, mission })
		{
			node.ScriptOwner = GameController.Instance.GlobalScript;
			GameController.Instance.GlobalScript.Nodes.Add(node);
		}

		Open(host, 6);                              // Talk
		NpcStage.Shows(host, "Find the key");
		Assert.DoesNotContain("Hidden", host.ScreenText());
		NpcStage.Press(host, "Confirm");
		NpcStage.Shows(host, "The key is in the tower.");
		NpcStage.Read(host);                        // the mission ends: Talk and the menu can be left
		NpcStage.Press(host, "Cancel", 2);
		Assert.True(GameStateManager.Instance.IsExploring());
		World.NoExceptions(host);
	}

	[Fact]
	public void StatusShowsOneMonsterThenAnother()
	{
		Host.GameHost host = World.Boot();
		StatusMenu status = IngameMenuController.Instance.StatusMenu;
		Open(host, 4);                              // Status: the first monster
		NpcStage.Press(host, "Confirm");
		Assert.Equal(Active[0].GetName(), status.MonsterName.text);
		Assert.Contains("+50%", host.ScreenText());  // its crit damage, shown only there
		NpcStage.Press(host, "Cancel");
		NpcStage.Press(host, "Down");               // the fourth
		NpcStage.Press(host, "Confirm");
		Assert.Equal(Active[3].GetName(), status.MonsterName.text);
		World.NoExceptions(host);
	}
}
