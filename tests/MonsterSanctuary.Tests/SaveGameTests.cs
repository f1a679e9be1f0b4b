using System;
using System.IO;
using Host;
using Xunit;

namespace MonsterSanctuary.Tests
{
	/// <summary>Job 3: quitting to the title saves the story game (BinaryFormatter with the surrogates); Continue loads it back.</summary>
	public class SaveGameTests : IDisposable
	{
		public SaveGameTests() { Play.FreshData(); }
		public void Dispose() { Play.Clear(); }

		static string[] Saves(string name) { return Directory.GetFiles(Directory.GetCurrentDirectory(), name, SearchOption.AllDirectories); }

		/// <summary>The in-game menu's Quit: save, then the title. (The title's Continue is "Confirm 30 Confirm 200": the first slot with a save.)</summary>
		static void Quit(GameHost host)
		{
			Play.Do(host, "Menu 20");
			IngameBaseMenu menu = IngameMenuController.Instance.BaseMenu;
			menu.MenuList.SelectMenuItem(menu.MenuItemQuit);
			Play.Do(host, "Confirm 200");
		}

		[Fact]
		public void QuitToTitleSavesAndContinueLoadsTheGameBack()
		{
			GameHost host = Play.ToMainMenu();
			Play.NewGame(host, 2, true, "aria");
			Play.ChooseFamiliar(host);
			int familiarId = PlayerController.Instance.Monsters.Familiar.ID;
			Quit(host);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<MainMenu>());
			Assert.DoesNotContain("aria", host.ScreenText());   // nothing of the closed in-game menu over the title
			Assert.Empty(PlayerController.Instance.Monsters.Active);
			Assert.False(ProgressManager.Instance.GetBool("FamiliarChoiceCompleted"));
			Assert.Single(Saves("Savegame3.dat"));

			Play.Do(host, "Confirm 30");
			Assert.Equal(8, host.ScreenText().FindAll(t => t == "empty").Count);   // Load Game: eight empty slots, the saved one
			Assert.Contains("aria", host.ScreenText());                               // with its hero
			Play.Do(host, "Confirm 200");
			Assert.Empty(host.Exceptions);
			Assert.True(GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Exploring));
			Assert.Equal(Content.IntroArea, GameController.Instance.CurrentSceneName);
			Assert.Equal(2, SaveGameManager.Instance.SaveGameSlot);
			Assert.Equal(familiarId, PlayerController.Instance.Monsters.Familiar.ID);
			Assert.Same(PlayerController.Instance.Monsters.Familiar, PlayerController.Instance.Monsters.Active[0]);
			Assert.True(ProgressManager.Instance.GetBool("FamiliarChoiceCompleted"));
			SkillManager skills = PlayerController.Instance.Monsters.Familiar.SkillManager;
			Assert.Equal(0, skills.SkillPoints);                          // its base skill is back in the tree, as in a fresh game
			Assert.Contains(skills.Actions, action => action.Name == "Strike");
			Play.Do(host, "Menu 20");
			Assert.Contains("Wolfy", host.ScreenText());    // the familiar's name, as named
		}

		[Fact]
		public void AnUnreadableSaveFallsBackToTheBackupOfTheSaveBefore()
		{
			GameHost host = Play.ToMainMenu();
			Play.NewGame(host, 0, false, "aria");
			Play.ChooseFamiliar(host);
			Quit(host);
			Play.Do(host, "Confirm 30 Confirm 200");
			Quit(host);
			string[] saves = Saves("Savegame1.dat");
			Assert.Equal(2, saves.Length);
			File.WriteAllText(Array.Find(saves, path => !path.Contains("Backup")), "not a save game");

			host = Play.ToMainMenu();
			Assert.False(UnityEngine.Object.FindObjectOfType<MainMenu>().ButtonContinue.IsDisabled);
			Play.Do(host, "Confirm 30 Confirm 200");
			Assert.Equal(Content.IntroArea, GameController.Instance.CurrentSceneName);
			Assert.Single(PlayerController.Instance.Monsters.Active);
		}
	}
}
