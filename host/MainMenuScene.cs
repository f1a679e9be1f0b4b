using UnityEngine;

namespace Host
{
	/// <summary>"MainMenu": the title with its menu (new game, continue, options, credits, exit), the save slots, the credits
	/// and the early-access note. The texts are the menu's own words; the rest is blank art.</summary>
	public static class MainMenuScene
	{
		const string CreditsText = "*Credits\nThe Monster Sanctuary team\n*Thanks\nEveryone who played";
		const string IntroText = "Monster Sanctuary is in early access. Thank you for playing!";

		public static void Build()
		{
			GameObject go = Blueprint.Build("MainMenu", typeof(MainMenu));
			var menu = go.GetComponent<MainMenu>();
			menu.MenuList = Blueprint.Child<MenuList>(go, "MenuList");
			menu.ButtonNewGame = Button(menu.MenuList, "New Game");
			menu.ButtonContinue = Button(menu.MenuList, "Continue");
			menu.ButtonOptions = Button(menu.MenuList, "Options");
			menu.ButtonCredits = Button(menu.MenuList, "Credits");
			menu.ButtonExit = Button(menu.MenuList, "Exit");
			menu.SaveGameMenu = Blueprint.Child<SaveGameMenu>(go, "SaveGameMenu");
			menu.SaveGameMenu.MainMenu = menu;
			menu.SaveGameMenu.MenuList = Blueprint.Add<MenuList>(menu.SaveGameMenu.gameObject);
			menu.SaveGameMenu.MenuList.MaxItemsPerList = 3;   // the nine slots in three columns of three (SaveGameMenu.Open)
			menu.SaveGameMenu.MenuList.MenuItemPrefab = EngineLoop.BuildAsset(() =>
			{
				GameObject slot = Blueprint.Build("SaveGameSlot", typeof(MenuListItem), typeof(SaveGameSlot));
				new Wiring().Fill(slot.GetComponents<Component>());
				// A slot shows with or without a save: its item's text is the slot's empty tag ("empty").
				slot.GetComponent<MenuListItem>().DisplayWhenEmpty = true;
				Fields.Set(slot.GetComponent<MenuListItem>(), "text", slot.GetComponent<SaveGameSlot>().EmptyTag);
				slot.GetComponent<SaveGameSlot>().EmptyTag.gameObject.AddComponent<Localizer>();  // relocalized on a language change
				return slot;
			});
			menu.Credits = Blueprint.Child<Credits>(go, "Credits");
			menu.Credits.MainMenu = menu;
			menu.Credits.CreditsText = new TextAsset(CreditsText);
			menu.Credits.ButtonsRoot = new GameObject("ButtonsRoot");
			menu.Credits.ButtonsRoot.transform.SetParent(menu.Credits.transform, false);
			menu.Credits.AutoPlayHint = Blueprint.Child<tk2dTextMesh>(menu.Credits.ButtonsRoot, "AutoPlayHint");
			menu.EAIntro = Blueprint.Build("EAIntro", typeof(UIOpeningAnim));
			menu.EAIntro.transform.SetParent(go.transform, false);
			menu.EAIntroOuterBox = Blueprint.Child<tk2dSlicedSprite>(menu.EAIntro, "OuterBox");
			menu.EAIntroInnerBox = Blueprint.Child<tk2dSlicedSprite>(menu.EAIntro, "InnerBox");
			menu.EAIntroText = Blueprint.Child<tk2dTextMesh>(menu.EAIntro, "Text");
			menu.EAIntroText.gameObject.AddComponent<Localizer>();
			menu.EAIntroText.text = IntroText;
			menu.EAIntroText.formatting = true;
			menu.EAIntroText.wordWrapWidth = 300;
			new Wiring().Fill(go.GetComponentsInChildren<Component>(true));
		}

		static MenuListItem Button(MenuList list, string text)
		{
			MenuListItem item = Blueprint.Child<MenuListItem>(list.gameObject, text);
			tk2dTextMesh mesh = Blueprint.Child<tk2dTextMesh>(item.gameObject, "Text");
			mesh.text = text;
			mesh.gameObject.AddComponent<Localizer>();
			Fields.Set(item, "text", mesh);
			return item;
		}
	}
}
