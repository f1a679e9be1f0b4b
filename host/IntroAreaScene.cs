using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	/// <summary>"MountainPath_Intro", where a new game starts: a plain area like the test area, and the keepers' intro offering
	/// three familiars.</summary>
	public static class IntroAreaScene
	{
		public static void Build(Content content)
		{
			TestAreaScene.Build(content);
			Object.FindObjectOfType<MapSettings>().MapData = content.IntroAreaMap;
			KeepersIntro intro = Blueprint.Build("KeepersIntro", typeof(KeepersIntro)).GetComponent<KeepersIntro>();
			intro.FamiliarButtons = new List<SelectFamiliarButton>();
			for (int i = 0; i < 3; i++)
			{
				Blueprint.Add<MonsterFamiliar>(content.Monsters[i]).PredefinedName = "Wolfy";
				SelectFamiliarButton button = Blueprint.Child<SelectFamiliarButton>(intro.gameObject, "Familiar" + i);
				button.FamiliarPrefab = content.Monsters[i];
				button.MenuItem = Blueprint.Add<MenuListItem>(button.gameObject);
				intro.FamiliarButtons.Add(button);
			}
			new Wiring().Fill(intro.GetComponentsInChildren<Component>(true));
		}
	}
}
