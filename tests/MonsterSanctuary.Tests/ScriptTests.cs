using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

/// <summary>Shared set-up of the script, NPC service, monster army, in-game menu and localisation tests (in the test game that
/// World boots): NPCs standing on the player (so Interact reaches them) with a script of nodes, item prefabs, and waiting for the UI.</summary>
static class NpcStage
{
	static int nextId = 7000;

	/// <summary>An NPC (a T) on the player's spot, so Interact reaches it; the nodes (and those they lead to) are its script.</summary>
	public static T Npc<T>(params ScriptNode[] nodes) where T : Interactable
	{
		return World.Put<T>(PlayerController.Instance.PlayerPosition, new Vector2(16f, 32f), MainScene.InteractLayer, npc =>
		{
			Blueprint.Add<tk2dSprite>(npc.gameObject);
			Blueprint.Add<NPC>(npc.gameObject).Name = "Tester";
			var graph = new List<ScriptNode>(nodes);        // a script owner holds all of its graph's nodes
			for (int i = 0; i < graph.Count; i++)
				foreach (ConnectionSlot slot in graph[i].Connections ?? new List<ConnectionSlot>())
					graph.AddRange(slot.Connections.FindAll(n => !graph.Contains(n)));
			npc.gameObject.AddComponent<ScriptOwner>().Nodes.AddRange(graph);
		});
	}

	public static GameObject Npc(params ScriptNode[] nodes) { return Npc<Interactable>(nodes).gameObject; }

	/// <summary>Connects the node to the next in the slot; returns the next, for chaining.</summary>
	public static T Then<T>(this ScriptNode node, T next, int slot = 0) where T : ScriptNode
	{
		node.GetConnections(slot).Add(next);
		return next;
	}

	/// <summary>An item prefab (a T) with a price.</summary>
	public static T Item<T>(string name, int price = 100) where T : BaseItem
	{
		return JobKit.Asset<T>(nextId++, item =>
		{
			item.Name = name;
			item.Price = price;
		});
	}

	/// <summary>Presses the action, then lets the UI settle (menus take 0.1 s to accept input, timers run).</summary>
	public static void Press(GameHost host, string action, int times = 1)
	{
		for (int i = 0; i < times; i++)
		{
			host.Press(action);
			host.RunFrames(12);
		}
	}

	/// <summary>Waits until the open dialogue has shown all of its text (unchanged for longer than its 0.6 s pauses), then confirms it.</summary>
	public static void Read(GameHost host)
	{
		Assert.True(DialogueView.Instance.IsOpen, "No dialogue open");
		string last = null;
		for (int still = 0, i = 0; still < 45 && i < 1500; i++)
		{
			host.RunFrames(1);
			still = DialogueView.Instance.Text.text == last ? still + 1 : 0;
			last = DialogueView.Instance.Text.text;
		}
		Press(host, "Confirm");
	}

	/// <summary>Asserts the text is on screen within two seconds (dialogues show their letters one by one).</summary>
	public static void Shows(GameHost host, string text)
	{
		Fight.RunUntil(host, () => host.ScreenText().Exists(t => t.Contains(text)), 120);
		List<string> shown = host.ScreenText();
		Assert.True(shown.Exists(t => t.Contains(text)), "Not on screen: " + text + "\nScreen:\n" + string.Join("\n", shown) + "\n" + string.Join("\n", host.Exceptions));
	}
}

public class ScriptTests
{
	[Fact]
	public void TalkingToAnNpcPlaysItsDialogueAndTheChosenBranch()
	{
		GameHost host = World.Boot();
		var talk = new InteractTrigger();
		ChoiceAction choice = talk.Then(new DialogueAction { Text = "Welcome, {PlayerName}." })
			.Then(new ChoiceAction { Title = "Help us?", Options = new List<string> { "Yes", "No" } });
		choice.Then(new SetBoolAction { VariableName = "SaidYes" });
		choice.Then(new SetBoolAction { VariableName = "SaidNo" }, 1);
		NpcStage.Npc(talk);

		NpcStage.Press(host, "Interact");
		NpcStage.Shows(host, "Welcome, Hero.");
		NpcStage.Read(host);
		NpcStage.Shows(host, "Help us?");
		NpcStage.Press(host, "Down");
		NpcStage.Press(host, "Confirm");

		Assert.True(ProgressManager.Instance.GetBool("SaidNo"));
		Assert.False(ProgressManager.Instance.GetBool("SaidYes"));
		Assert.True(GameStateManager.Instance.IsExploring());
		World.NoExceptions(host);
	}

	[Fact]
	public void AConditionLeadsThroughItsFalseSlotUntilItHolds()
	{
		GameHost host = World.Boot();
		var talk = new InteractTrigger();
		BoolCondition met = talk.Then(new BoolCondition { VariableName = "Met" });
		met.Then(new SetVariableAction { VariableName = "Visits", Value = 2 });
		met.Then(new SetBoolAction { VariableName = "Met" }, 1);
		NpcStage.Npc(talk);

		NpcStage.Press(host, "Interact");
		Assert.True(ProgressManager.Instance.GetBool("Met"));
		Assert.Equal(0, ProgressManager.Instance.GetInt("Visits"));
		NpcStage.Press(host, "Interact");
		Assert.Equal(2, ProgressManager.Instance.GetInt("Visits"));
		World.NoExceptions(host);
	}
}
