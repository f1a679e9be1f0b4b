using System.Collections.Generic;
using Xunit;

public class LocalisationTests
{
	static void Translate(string key, string german)
	{
		GameController.Instance.WorldData.LocaData.Add(new LocaDataEntry { Key = key, English = key, German = german });
		GameController.Instance.WorldData.BuildLocaDictionary();
	}

	[Fact]
	public void GermanChosenInTheOptionsTranslatesTheMenusAndStaysAfterARestart()
	{
		MonsterSanctuary.Tests.Play.FreshData();
		Host.GameHost host = MonsterSanctuary.Tests.Play.ToMainMenu();
		MonsterSanctuary.Tests.Play.Do(host, "Down 5 Down 5 Confirm 30 Confirm 10 Confirm 10 Down Down Down Confirm 10");  // Options, Gameplay, Language: German

		Assert.Equal(ELanguage.German, OptionsManager.Instance.GetLanguage());
		Assert.Superset(new HashSet<string> { "Sprache", "Kampfgeschwindigkeit", "Deutsch", "An", "Neues Spiel", "Optionen" }, new HashSet<string>(host.ScreenText()));
		MonsterSanctuary.Tests.Play.Do(host, "Cancel 10 Cancel 30 Up 5 Up 5 Confirm 30");   // closing the options saves them; New Game
		Assert.Contains("leer", host.ScreenText());                       // the save slots' empty tag at once
		World.NoExceptions(host);

		host = MonsterSanctuary.Tests.Play.ToMainMenu();                 // a restart
		MonsterSanctuary.Tests.Play.Do(host, "Confirm 30");             // New Game: the save slots
		Assert.Superset(new HashSet<string> { "Neues Spiel", "Fortsetzen", "Beenden", "Speicherplatz wählen" }, new HashSet<string>(host.ScreenText()));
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
