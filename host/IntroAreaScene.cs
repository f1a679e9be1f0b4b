using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	/// <summary>"MountainPath_Intro", where a new game starts: a plain area like the test area, and the keepers' intro offering
	/// three familiars, with its script and its first encounter (the area's).</summary>
	public static class IntroAreaScene
	{
		public static void Build(Content content)
		{
			TestAreaScene.Build(content);
			Object.FindObjectOfType<MapSettings>().MapData = content.IntroAreaMap;
			KeepersIntro intro = Blueprint.Build("KeepersIntro", typeof(KeepersIntro)).GetComponent<KeepersIntro>();
			intro.transform.position = new Vector3(240f, 160f);   // the area's middle, in the camera's view
			intro.FamiliarButtons = new List<SelectFamiliarButton>();
			for (int i = 0; i < 3; i++)
			{
				Blueprint.Add<MonsterFamiliar>(content.Monsters[i]).PredefinedName = "Wolfy";
				SelectFamiliarButton button = Blueprint.Child<SelectFamiliarButton>(intro.gameObject, "Familiar" + i);
				button.FamiliarPrefab = content.Monsters[i];
				button.MenuItem = Blueprint.Add<MenuListItem>(button.gameObject);
				intro.FamiliarButtons.Add(button);
			}
			intro.FirstEncounter = Object.FindObjectOfType<MonsterEncounter>();
			intro.IntroScript = Blueprint.Child<ScriptOwner>(intro.gameObject, "IntroScript");
			intro.IntroScript.Nodes.AddRange(IntroScript());
			intro.FamiliarInfoRoot = new GameObject("FamiliarInfoRoot");
			intro.FamiliarInfoRoot.transform.SetParent(intro.transform, false);
			intro.FamiliarName = Blueprint.Child<tk2dTextMesh>(intro.FamiliarInfoRoot, "FamiliarName");   // hidden with the info it heads
			new Wiring().Fill(intro.GetComponentsInChildren<Component>(true));
		}

		/// <summary>The intro script: when the area loads, the familiar choice starts; once it is done, the familiar is named
		/// (once: TriggerOnce491 is the bool SaveGameManager sets for saves from before the familiar choice).</summary>
		static List<ScriptNode> IntroScript()
		{
			var loaded = new MapLoadedTrigger();
			var startChoice = new SetBoolAction { VariableName = "StartFamiliarChoice" };
			loaded.GetConnections(0).Add(startChoice);
			var chosen = new BoolCondition { VariableName = "FamiliarChoiceCompleted" };
			var once = new TriggerOnceCondition { ID = 491 };
			var name = new NameFamiliarAction();
			chosen.GetConnections(0).Add(once);
			once.GetConnections(0).Add(name);
			return new List<ScriptNode> { loaded, startChoice, chosen, once, name };
		}
	}
}
