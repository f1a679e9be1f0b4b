using System;
using Host;
using Rewired;
using Xunit;

namespace MonsterSanctuary.Tests
{
	/// <summary>Job 5: rebinding keys on the options' Input page (Rewired's InputMapper), used at once and kept in the input files.</summary>
	public class InputTests : IDisposable
	{
		public InputTests() { Play.FreshData(); }
		public void Dispose() { Play.Clear(); }

		static string[] Keys(string action)
		{
			ControllerMap keyboard = ReInput.players.GetPlayer(0).controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default");
			return keyboard.ElementMapsWithAction(action).ConvertAll(m => m.elementIdentifierName).ToArray();
		}

		[Fact]
		public void ANewKeyConfirmsAndIsKeptForTheNextStart()
		{
			GameHost host = Play.ToMainMenu();
			Play.Do(host, "Down Down Confirm 20 Right Confirm 10 Right Confirm");   // Options, Input, Confirm's second key
			host.PressKey("Z");
			Assert.Equal(new[] { "Return", "Z" }, Keys("Confirm"));
			Play.Do(host, "10 Cancel Cancel 10");

			ReInput.players.GetPlayer(0).controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
			host = Play.ToMainMenu();
			Assert.Equal(new[] { "Return", "Z" }, Keys("Confirm"));
			host.PressKey("Z");                                                       // New Game
			host.RunFrames(30);
			Assert.Empty(host.Exceptions);
			Assert.True(UnityEngine.Object.FindObjectOfType<SaveGameMenu>().MenuList.IsOpen);
		}

		[Fact]
		public void AConflictingKeyMovesUnlessItIsTheLastKeyOfConfirm()
		{
			GameHost host = Play.ToMainMenu();
			Play.Do(host, "Down Down Confirm 20 Right Confirm 10 Down Confirm");    // Options, Input, Jump's first key
			host.PressKey("Return");
			Assert.True(PopupController.Instance.IsOpen);
			Assert.Equal(new[] { "Return" }, Keys("Confirm"));
			Assert.Equal(new[] { "Space" }, Keys("Jump"));

			Play.Do(host, "10 Confirm 10 Up Right Confirm");                        // Confirm's second key
			host.PressKey("M");                                                       // Map's only key: Map may lose it
			Assert.Equal(new[] { "Return", "M" }, Keys("Confirm"));
			Assert.Empty(Keys("Map"));

			Play.Do(host, "10 Cancel Cancel 10");                                    // but the options stay open until it has one
			Assert.True(PopupController.Instance.IsOpen);
			Assert.True(UnityEngine.Object.FindObjectOfType<MainMenu>().MenuList.IsLocked);
			Assert.Empty(host.Exceptions);
		}
	}
}
