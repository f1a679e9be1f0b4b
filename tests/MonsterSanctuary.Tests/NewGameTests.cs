using System;
using System.Collections.Generic;
using System.IO;
using Host;
using Rewired;
using UnityEngine;
using Xunit;

namespace MonsterSanctuary.Tests
{
	/// <summary>Job 2: a new game from the title, through slot, look and name, to the intro area and the familiar.</summary>
	public class NewGameTests : IDisposable
	{
		public NewGameTests() { Play.FreshData(); }
		public void Dispose() { Play.Clear(); }

		[Fact]
		public void NewGameTakesSlotLookAndNameIntoTheIntroArea()
		{
			GameHost host = Play.ToMainMenu();
			Play.NewGame(host, 1, true, "aria");

			Assert.Empty(host.Exceptions);
			Assert.True(GameController.Instance.IsStoryMode);
			Assert.Equal(1, SaveGameManager.Instance.SaveGameSlot);
			Assert.Equal(ECharacterVisuals.Female, PlayerController.Instance.CharacterVisuals);
			Assert.Equal("aria", PlayerController.Instance.PlayerName);
			Assert.Equal(100, PlayerController.Instance.Gold);
			Assert.Equal(4, ProgressManager.Instance.MonsterDatabase.Count);
			Assert.Equal(Content.IntroArea, GameController.Instance.CurrentSceneName);
			Assert.Null(UnityEngine.Object.FindObjectOfType<MainMenu>());
			Assert.False(PlayerController.Instance.gameObject.activeSelf);
			Assert.True(GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Exploring));
		}

		[Fact]
		public void TheChosenFamiliarJoinsFirstAndTakesItsName()
		{
			GameHost host = Play.ToMainMenu();
			Play.NewGame(host, 0, false, "aria");
			Play.Do(host, "20 Down");
			Assert.Contains("Testling 2", host.ScreenText());   // the chosen familiar's info
			Play.Do(host, "Confirm 20 Confirm 150");
			Monster familiar = PlayerController.Instance.Monsters.Familiar;
			Assert.Same(familiar, PlayerController.Instance.Monsters.Active[0]);
			Assert.Equal(host.Content.Monsters[1].GetComponent<Monster>().ID, familiar.ID);
			Assert.True(ProgressManager.Instance.GetBool("FamiliarChoiceCompleted"));

			host.RunFrames(5);
			Assert.Contains("Wolfy_", host.ScreenText());   // the intro script names the familiar
			Assert.DoesNotContain("Testling 2", host.ScreenText());   // the info hidden with its root
			Play.Type(host, "\b\b\b\b\brex");
			host.PressKey("@");                             // no key of the keyboard: passed over
			Play.Type(host, "\n");
			Play.Do(host, "Confirm 5");

			Assert.Empty(host.Exceptions);
			Assert.Equal("rex", familiar.Name);
			Assert.Equal("rex", PlayerController.Instance.Follower.GetComponent<NPC>().NameOverride);
		}
	}

	/// <summary>Shared by the menu jobs' tests: a fresh data folder per test, the title, the new game up to the intro area.</summary>
	static class Play
	{
		/// <summary>A fresh data folder, also the working folder (the "My Documents" save paths resolve there).</summary>
		public static void FreshData()
		{
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ms-jobsmenu-" + Guid.NewGuid().ToString("N"))).FullName;
			Directory.SetCurrentDirectory(dir);
			Environment.SetEnvironmentVariable("MONSTER_SANCTUARY_DATA", dir);
		}

		/// <summary>The data folder goes back to its default.</summary>
		public static void Clear()
		{
			Environment.SetEnvironmentVariable("MONSTER_SANCTUARY_DATA", null);
		}

		/// <summary>Boots the title and skips to the open main menu.</summary>
		public static GameHost ToMainMenu()
		{
			GameHost host = GameHost.Boot("MainMenu");
			Do(host, "151 Confirm 30");
			return host;
		}

		/// <summary>Presses the actions in turn; a number runs that many frames.</summary>
		public static void Do(GameHost host, string script)
		{
			int frames;
			foreach (string step in script.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
				if (int.TryParse(step, out frames))
					host.RunFrames(frames);
				else
					host.Press(step);
		}

		/// <summary>Types with the host's key presses, a letter in lower case ('\b' Backspace, '\n' Return; the name menu takes
		/// them directly while the keyboard is in use).</summary>
		public static void Type(GameHost host, string text)
		{
			foreach (char c in text)
				host.PressKey(c == '\b' ? "Backspace" : c == '\n' ? "Return" : char.ToUpperInvariant(c).ToString());
			host.RunFrames(20);
		}

		/// <summary>From the open main menu: New Game (above Continue once there are saves), the slot, the look, the name.</summary>
		public static void NewGame(GameHost host, int slot, bool female, string name)
		{
			bool saves = !UnityEngine.Object.FindObjectOfType<MainMenu>().ButtonContinue.IsDisabled;
			Do(host, (saves ? "Up " : "") + "Confirm 20 " + string.Concat(System.Linq.Enumerable.Repeat("Down ", slot)) + "Confirm 20");
			if (PopupController.Instance.IsOpen)
				Do(host, "Confirm 20");                 // "Delete existing progress?"
			Do(host, (female ? "Right " : "") + "Confirm 60");
			Type(host, name + "\n");
			Do(host, "Confirm 120");
		}

		/// <summary>The intro script opens the familiar choice: the second familiar is picked and confirmed; then the script
		/// names it: the typed keys, confirmed (null: left open).</summary>
		public static void ChooseFamiliar(GameHost host, string typed = "\n")
		{
			Do(host, "20 Down Confirm 20 Confirm 150");
			if (typed == null)
				return;
			Type(host, typed);
			Do(host, "Confirm 20");
		}
	}
}
