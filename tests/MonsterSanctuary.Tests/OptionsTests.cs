using System;
using Host;
using UnityEngine;
using Xunit;

namespace MonsterSanctuary.Tests
{
	/// <summary>Job 4: options changed in the options menu apply at once and are kept in the settings files for the next start.</summary>
	public class OptionsTests : IDisposable
	{
		public OptionsTests() { Play.FreshData(); }
		public void Dispose() { Play.Clear(); }

		[Fact]
		public void OptionsChangedInTheMenuApplyAndAreKeptForTheNextStart()
		{
			GameHost host = Play.ToMainMenu();
			Play.Do(host, "Down Down Confirm 20 Confirm");                // Options, Gameplay
			Play.Do(host, "Confirm 10");                                  // Language: English, Chinese, French, German
			Assert.Equal(2, host.ScreenText().FindAll(t => t == "Language").Count);   // the row and the popup's header
			Play.Do(host, "Down Down Down Confirm 10");
			Assert.DoesNotContain("Language", host.ScreenText());         // the row reads "Sprache"; the closed popup's header is gone
			Play.Do(host, "Down Right Cancel");                           // Combat Speed x 1.25
			Play.Do(host, "Right Right Confirm Right Cancel");            // Audio, Music Volume 41%
			Play.Do(host, "Right Confirm Down Confirm 10 Down Down Confirm 10");   // Video, Screen Mode: Windowed
			Play.Do(host, "Cancel Cancel 10");                            // back: applied and saved
			Assert.Empty(host.Exceptions);
			Assert.False(UnityEngine.Object.FindObjectOfType<MainMenu>().MenuList.IsLocked);
			Assert.Equal(0.41f, AudioController.Instance.GetAudioSource(true).volume);
			Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);

			Play.ToMainMenu();
			OptionsManager options = OptionsManager.Instance;
			Assert.Equal(ELanguage.German, options.GetLanguage());
			Assert.Equal(1.25f, options.GetCombatSpeedMultiplicator());
			Assert.Equal(0.41f, options.OptionsData.VolumeBGM);
			Assert.Equal((int)EScreenMode.Windowed, options.VideoOptionsData.ScreenMode);
		}

		[Fact]
		public void APageShowsItsValuesAgainAfterBackingOutAndItsFooterIsReached()
		{
			GameHost host = Play.ToMainMenu();
			Play.Do(host, "Down Down Confirm 20 Confirm 12 Down 12 Right 12");   // Options, Gameplay, Combat Speed x 1.25
			Play.Do(host, "Cancel 12 Confirm 12");                              // back to the categories, Gameplay again
			Assert.Contains("x 1.25", host.ScreenText());
			Play.Do(host, "Up 12 Up 12 Down 12 Confirm 12");                    // the categories, the footer's Back, Undo
			Assert.Contains("x 1", host.ScreenText());
			Assert.Equal(1f, OptionsManager.Instance.GetCombatSpeedMultiplicator());
			Assert.Empty(host.Exceptions);
		}
	}
}
