using Xunit;

public class LocalisationTests
{
	static void Translate(string key, string german)
	{
		GameController.Instance.WorldData.LocaData.Add(new LocaDataEntry { Key = key, English = key, German = german });
		GameController.Instance.WorldData.BuildLocaDictionary();
	}

	[Fact]
	public void ChoosingGermanInTheOptionsTranslatesTheUi()
	{
		Host.GameHost host = World.Boot();
		OptionsManager.Instance.SetLanguage(ELanguage.English);   // the options file of an earlier game may say otherwise
		Translate("Language", "Sprache");
		Translate("Talk", "Sprechen");
		NpcStage.Npc();                             // someone to talk to: the hint shows "Talk"
		NpcStage.Shows(host, "Talk");

		IngameMenuTests.Open(host, 8);              // Options
		NpcStage.Press(host, "Confirm", 2);         // Gameplay, Language
		NpcStage.Press(host, "Down", 3);            // English, Chinese, French, German
		NpcStage.Press(host, "Confirm");

		Assert.Equal(ELanguage.German, OptionsManager.Instance.GetLanguage());
		NpcStage.Shows(host, "Sprache");
		NpcStage.Press(host, "Cancel", 3);          // back to the game
		NpcStage.Shows(host, "Sprechen");
		World.NoExceptions(host);
	}

	[Fact]
	public void UntranslatedTextStaysAsWritten()
	{
		World.Boot();
		Translate("Buy", "Kaufen");
		Translate("Sell", string.Empty);
		OptionsManager.Instance.SetLanguage(ELanguage.German);

		Assert.Equal("Kaufen", Utils.LOCA("Buy"));
		Assert.Equal("Kaufen", Utils.LOCA("Buy (Female)"));  // the female form falls back on the common entry
		Assert.Equal("Sell", Utils.LOCA("Sell"));            // no German text
		Assert.Equal("Trade", Utils.LOCA("Trade"));          // no entry
	}
}
