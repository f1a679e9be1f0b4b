using System.Collections.Generic;

namespace Host
{
	/// <summary>The loca data the scene's WorldData holds (its LocaData list, which the game turns into its dictionary on
	/// waking): the texts the host's scenes show (the main menu, the other menus' fixed entries, the options' captions and
	/// values, the save slot menu) in English and German.</summary>
	public static class Loca
	{
		static readonly string[] EnglishGerman =
		{
			// the main menu
			"New Game", "Neues Spiel",
			"Continue", "Fortsetzen",
			"Options", "Optionen",
			"Credits", "Mitwirkende",
			"Exit", "Beenden",
			"Monster Sanctuary is in early access. Thank you for playing!", "Monster Sanctuary ist im Early Access. Danke fürs Spielen!",
			// the in-game menu, the combat start menu and the Monster Army menu
			"Inventory", "Inventar",
			"Equipment", "Ausrüstung",
			"Skills", "Fähigkeiten",
			"Party", "Gruppe",
			"Monster Journal", "Monster-Tagebuch",
			"Talk", "Reden",
			"Quit", "Beenden",
			"Select Monster", "Monster wählen",
			"Donate Egg", "Ei spenden",
			"Donate Monster", "Monster spenden",
			// the save slot menu
			"Select save slot", "Speicherplatz wählen",
			"Load Game", "Spiel laden",
			"empty", "leer",
			"Delete?", "Löschen?",
			"Delete existing progress?", "Bisherigen Fortschritt löschen?",
			"Name your character", "Benenne deinen Charakter",
			// the options' captions
			"Language", "Sprache",
			"Combat Speed", "Kampfgeschwindigkeit",
			"Gamepad Axis Threshold", "Gamepad-Achsenschwelle",
			"Screen Shake", "Bildschirmwackeln",
			"Preview Dodge Chance", "Ausweichchance anzeigen",
			"Controller Icons", "Controller-Symbole",
			"Confirm", "Bestätigen",
			"Cancel", "Abbrechen",
			"Jump", "Springen",
			"Menu", "Menü",
			"Up", "Hoch",
			"Down", "Runter",
			"Left", "Links",
			"Right", "Rechts",
			"Left Monster", "Linkes Monster",
			"Right Monster", "Rechtes Monster",
			"Interact", "Interagieren",
			"Buff Info", "Buff-Info",
			"Map", "Karte",
			"Text Input", "Texteingabe",
			"Music Volume", "Musiklautstärke",
			"SFX Volume", "Effektlautstärke",
			"Alternative Battle Theme", "Alternatives Kampfthema",
			"Resolution", "Auflösung",
			"Screen Mode", "Bildschirmmodus",
			// the options' values
			"On", "An",
			"Off", "Aus",
			"Automatic", "Automatisch",
			"Windowed", "Fenster",
			"Full Screen", "Vollbild",
			"Borderless", "Rahmenlos",
			"English", "Englisch",
			"Chinese", "Chinesisch",
			"French", "Französisch",
			"German", "Deutsch",
			"Italian", "Italienisch",
			"Russian", "Russisch",
			"Spanish", "Spanisch",
			"Japanese", "Japanisch",
		};

		public static List<LocaDataEntry> Entries()
		{
			var entries = new List<LocaDataEntry>();
			for (int i = 0; i < EnglishGerman.Length; i += 2)
				entries.Add(new LocaDataEntry { Key = EnglishGerman[i], English = EnglishGerman[i], German = EnglishGerman[i + 1] });
			return entries;
		}
	}
}
