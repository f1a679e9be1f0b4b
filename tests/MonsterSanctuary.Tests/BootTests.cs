using System;
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MonsterSanctuary.Tests
{
	/// <summary>Job 1, the start: each boot path reaches what Unity would show.</summary>
	public class BootTests : IDisposable
	{
		public BootTests() { Play.FreshData(); }
		public void Dispose() { Play.Clear(); }

		[Fact]
		public void MainSceneOpenedDirectlyStartsATestGameInTheTestArea()
		{
			GameHost host = GameHost.Boot(null);
			host.RunFrames(60);

			Assert.Empty(host.Exceptions);
			Assert.True(GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Exploring));
			Assert.Equal("KeeperStronghold_CenterStairwell", GameController.Instance.CurrentSceneName);
			Assert.Equal("KeeperStronghold_CenterStairwell", PlayerController.Instance.Minimap.CurrentEntry.MapData.SceneName);
			var journalIds = new List<int>();
			foreach (GameObject prefab in GameController.Instance.MonsterJournalList)
				journalIds.Add(prefab.GetComponent<Monster>().ID);
			List<Monster> party = PlayerController.Instance.Monsters.Active;
			Assert.Equal(6, party.Count);
			foreach (Monster m in party)
				Assert.Contains(m.ID, journalIds);
			Assert.Equal(journalIds.Count, party.Count + PlayerController.Instance.Monsters.Inactive.Count);
		}

		[Fact]
		public void MainMenuShowsTheTitleThenTheMainMenuWithItsFiveItems()
		{
			GameHost host = GameHost.Boot("MainMenu");
			host.RunFrames(150);
			host.Press("Confirm");
			host.RunFrames(30);

			Assert.Empty(host.Exceptions);
			Assert.True(GameStateManager.Instance.State.IsState(GameStateManager.GameStates.MainMenu));
			MainMenu menu = UnityEngine.Object.FindObjectOfType<MainMenu>();
			Assert.True(menu.MenuList.IsOpen);
			Assert.Equal(new[] { menu.ButtonNewGame, menu.ButtonContinue, menu.ButtonOptions, menu.ButtonCredits, menu.ButtonExit }, menu.MenuList.Lists[0]);
			string[] items = { "New Game", "Continue", "Options", "Credits", "Exit" };
			Assert.Equal(items, host.ScreenText().FindAll(text => Array.IndexOf(items, text) >= 0));
		}
	}
}
