using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
	/// <summary>"MainScene": the game's standing objects. The player comes first (its Start must run before GameController's,
	/// which hands it the test party), then the GameController object (InputController first: its Awake builds the entries
	/// that GameController's Awake reads), the camera rig, the UI and the global script. Whatever these leave unset, the
	/// wiring sets.</summary>
	public static class MainScene
	{
		public const int GroundLayer = 9;
		public const int InteractLayer = 10;
		public const int PlayerLayer = 11;

		public static void Build(Content content)
		{
			var wiring = new Wiring();
			PlayerController player = BuildPlayer(content);
			GameController gc = BuildGameController(content);
			CameraController camera = BuildCamera();
			gc.Camera = camera;
			UIController ui = Blueprint.Build("UI", typeof(UIController)).GetComponent<UIController>();
			ScriptOwner global = Blueprint.Build("GlobalScript", typeof(ScriptOwner)).GetComponent<ScriptOwner>();
			gc.GlobalScript = global;
			global.UpdateInMenu = true;   // its missions run from the in-game menu's Talk
			AddMission(global);
			foreach (Component c in new Component[] { player, player.Physics, player.Inventory, player.Minimap, camera, ui, global })
				wiring.Share(c);
			foreach (Component c in gc.GetComponentsInChildren<Component>(true))
				wiring.Share(c);
			wiring.Fill(ui);
			var rest = new List<Component>();
			foreach (GameObject go in new[] { player.gameObject, gc.gameObject, camera.gameObject })
				rest.AddRange(go.GetComponentsInChildren<Component>(true));
			wiring.Fill(rest);
			NameMenuKeys.Label(ui.NameMenu);
			ui.MonsterArmy.Rewards = new List<RewardData>      // the army's goals (a level-10 monster adds 45 to its strength)
			{
				new RewardData { PointsRequired = 50, Quantity = 2, Rewards = new List<GameObject> { content.Reward } },
				new RewardData { PointsRequired = 150, Quantity = 5, Rewards = new List<GameObject> { content.Reward } },
			};
			ui.ChooseCharacter.MenuList.MaxItemsPerList = 1;     // the two looks side by side
			ui.OptionsMenu.CategoryMenu.MaxItemsPerList = 1;     // the categories are tabs
			ui.OptionsMenu.BaseOptions.MaxItemsPerList = 7;      // a page's rows (the input page: 14 actions in two columns)
			ui.OptionsMenu.Captions.MaxItemsPerList = 7;
			ui.IngameMenu.BaseMenu.MenuList.MaxItemsPerList = 10;  // the in-game menu's ten entries in one column
			foreach (tk2dSprite sprite in ui.IngameMenu.TeamMenu.Tooltip.Monsters)
				Blueprint.Add<tk2dSpriteAnimator>(sprite.gameObject);  // the team tooltip animates its monsters
			Blueprint.Add<tk2dSlicedSprite>(ui.IngameMenu.Equipment.InventoryEquipment.gameObject);  // the equipment list's frame, sized to its page
			ui.OnlineArena.PopupMenuList = Blueprint.Child<MenuList>(ui.OnlineArena.gameObject, "PopupMenuList");  // the popup's own list
			wiring.Fill(ui.OnlineArena.PopupMenuList);
			foreach (tk2dSprite sprite in ui.Leaderboard.Tooltip.Monsters)
			{
				Blueprint.Add<tk2dSpriteAnimator>(sprite.gameObject);  // the leaderboard tooltip shows an entry's team
				Blueprint.Add<MonsterVisuals>(sprite.gameObject);
			}
			ui.PopupController.FromMonsterAnimator = Blueprint.Add<tk2dSpriteAnimator>(ui.PopupController.FromMonster.gameObject);  // evolving clones it
			MenuSettings(ui);
			AsTheSceneHolds(content, gc, ui);
			IngameMenus(ui.IngameMenu);
			AtTheEdges(ui.CombatUI);
			Captions(ui);
		}

		/// <summary>The captions of the menus' fixed entries, each held by its item's text with a Localizer, as the main menu's.</summary>
		static void Captions(UIController ui)
		{
			IngameBaseMenu menu = ui.IngameMenu.BaseMenu;
			MonsterArmyMenu army = ui.MonsterArmy;
			var captions = new Dictionary<MenuListItem, string>
			{
				{ menu.MenuItemInventory, "Inventory" }, { menu.MenuItemEquipment, "Equipment" }, { menu.MenuItemSkills, "Skills" },
				{ menu.MenuItemParty, "Party" }, { menu.MenuItemStatus, "Status" }, { menu.MenuItemMonsterJournal, "Monster Journal" },
				{ menu.MenuItemTalk, "Talk" }, { menu.MenuItemMap, "Map" }, { menu.MenuItemOptions, "Options" }, { menu.MenuItemQuit, "Quit" },
				{ ui.CombatUI.StartMenu.BtnStart, "Start" }, { ui.CombatUI.StartMenu.BtnSelectMonster, "Select Monster" },
				{ army.DonateEggButton, "Donate Egg" }, { army.DonateMonsterButton, "Donate Monster" }, { army.QuitButton, "Quit" },
			};
			foreach (KeyValuePair<MenuListItem, string> caption in captions)
			{
				caption.Key.Text.text = caption.Value;
				caption.Key.Text.gameObject.AddComponent<Localizer>();
			}
		}

		/// <summary>The global script's one mission, so Talk has one to run: a line of dialogue.</summary>
		static void AddMission(ScriptOwner global)
		{
			var mission = new MissionTrigger { MissionTitle = "Ask the familiar", IsPrimary = false };
			var line = new DialogueAction { Text = "Onwards, keeper." };
			mission.GetConnections(0).Add(line);
			global.Nodes.Add(mission);
			global.Nodes.Add(line);
		}

		/// <summary>The menus' settings a scene file holds where the fields' defaults differ.</summary>
		static void MenuSettings(UIController ui)
		{
			ui.OptionsMenu.BaseOptions.UseOpeningAnim = false;   // its values stay shown when a category is chosen again
			ui.OptionsMenu.CategoryMenu.SpecialBehaviorOnVerticalBounds = true;   // Up and Down lead to the page and the footer
			ui.OptionsMenu.BaseOptions.SpecialBehaviorOnVerticalBounds = true;
			ui.OptionsMenu.FooterMenu.SpecialBehaviorOnVerticalBounds = true;
			ui.IngameMenu.Equipment.FilterMenu.Menu.DisableAtStart = true;   // the filter's entries show once it opens
			StartCombatMenu start = ui.CombatUI.StartMenu;
			foreach (MenuListItem button in new[] { start.BtnStart, start.BtnSelectMonster, start.BtnRetreat })
				button.transform.SetParent(start.Menu.RootElement.transform, false);   // items of its list: closing the list hides them
			IngameBaseMenu baseMenu = ui.IngameMenu.BaseMenu;
			foreach (MenuListItem entry in baseMenu.GetComponentsInChildren<MenuListItem>(true))
				entry.transform.SetParent(baseMenu.MenuList.RootElement.transform, false);   // so are the in-game menu's entries
		}

		/// <summary>The world's loca data; the online arena's search restart time, name filter list and result rewards; the combat
		/// start menu's monsters in two columns of three (the team, then the backups its backup choice selects).</summary>
		static void AsTheSceneHolds(Content content, GameController gc, UIController ui)
		{
			ui.CombatUI.StartMenu.MonsterMenu.MaxItemsPerList = 3;
			gc.WorldData.LocaData = Loca.Entries();
			gc.Matchmaking.RestartSearchTime = new FloatRange(20f, 30f);
			gc.Prefabs.FilterList = new TextAsset(string.Empty);
			OnlineResultScreen result = ui.CombatUI.OnlineResultScreen;
			result.CommonRewards = new List<GameObject> { content.Reward };
			result.RareRewards = new List<GameObject> { content.Reward };
			result.SkillPotion = content.Reward;
			result.SilverRewards = new List<GameObject> { content.Reward };
			result.GoldRewards = new List<GameObject> { content.Reward };
			result.DiamondRewards = new List<GameObject> { content.Reward };
			result.MasterRewards = new List<GameObject> { content.Reward };
		}

		/// <summary>The panels the game hides by sliding them their own size off the screen (480x270 px around the UI's origin)
		/// sit at that edge: the tooltips at the bottom, the combo view and message and the monster info at a side; the start
		/// menu's summaries, which slide 210 px aside, 100 px from the centre (the game mirrors each to its side).</summary>
		static void AtTheEdges(CombatUIController combat)
		{
			AtEdge(combat.ItemTooltip, combat.ItemTooltip.Root, 0f, -1f);
			AtEdge(combat.Tooltip, combat.Tooltip.Root, 0f, -1f);
			AtEdge(combat.ComboView, combat.ComboView.Background, 1f, 0f);
			AtEdge(combat.ComboMessage, combat.ComboMessage.Background, 1f, 0f);
			AtEdge(combat.MonsterInfo, combat.MonsterInfo.Background, 1f, 0f);
			foreach (MonsterStartCombatSummary summary in combat.StartMenu.Monsters.Concat(combat.StartMenu.Enemies))
				summary.transform.localPosition = new Vector3(100f, 0f);
		}

		static void AtEdge(Component panel, tk2dBaseSprite background, float x, float y)
		{
			panel.transform.localPosition = new Vector3(x * (240f - background.dimensions.x / 2f), y * (135f - background.dimensions.y / 2f));
		}

		/// <summary>What the in-game menus' objects hold so that each entry can be reached.</summary>
		static void IngameMenus(IngameMenuController menu)
		{
			foreach (MenuListItem slot in menu.Equipment.InventoryItems)
				slot.DisplayWhenEmpty = true;                       // an empty equipment slot shows "empty" and can be chosen
			menu.ShiftSelector.MenuList.MaxItemsPerList = 1;        // the light and dark views side by side, a list each
			menu.BaseMenu.MenuList.SpecialBehaviorOnHorizontalBounds = true;  // Left/Right go over to the monster summaries
			menu.Summary.MonsterTooltip.transform.SetParent(menu.Summary.MonsterTooltipAnim.transform, false);  // the reserve's tooltip: hidden with its anim
			menu.Map.MaxScrollLeft = -480;                          // the map scrolls a screen either way of the player
			menu.Map.MaxScrollRight = 480;
			menu.Map.MaxScrollBottom = -270;
			menu.Map.MaxScrollTop = 270;
		}

		static PlayerController BuildPlayer(Content content)
		{
			GameObject go = Blueprint.Build("Player", typeof(PlayerController), typeof(tk2dSprite), typeof(tk2dSpriteAnimator), typeof(BoxCollider2D),
				typeof(MonsterManager), typeof(MonsterTeamManager), typeof(PlayerStateManager), typeof(PlayerPhysics), typeof(PhysicalObject),
				typeof(InventoryManager), typeof(MinimapManager), typeof(KeeperRank));
			go.layer = PlayerLayer;
			go.GetComponent<BoxCollider2D>().size = new Vector2(12f, 28f);
			go.GetComponent<tk2dSprite>().dimensions = new Vector2(16f, 32f);
			var pc = go.GetComponent<PlayerController>();
			pc.Inventory = go.GetComponent<InventoryManager>();
			pc.Minimap = go.GetComponent<MinimapManager>();
			pc.Physics = go.GetComponent<PlayerPhysics>();
			pc.Rank = go.GetComponent<KeeperRank>();
			pc.Physics.PhysObject = go.GetComponent<PhysicalObject>();
			pc.Physics.CollisionMask = 1 << GroundLayer;
			Fields.Set(pc, "interactMask", (LayerMask)(1 << InteractLayer));
			pc.FollowerClass = content.Follower;
			pc.InteractHint = new GameObject("InteractHint");
			pc.InteractHint.transform.SetParent(go.transform, false);
			pc.InteractButtonView = Blueprint.Child<ButtonView>(pc.InteractHint, "InteractButtonView");
			pc.InteractButtonText = Blueprint.Child<tk2dTextMesh>(pc.InteractHint, "InteractButtonText");
			go.GetComponent<MonsterManager>().DefaultWeapon = content.Weapon;
			go.GetComponent<InventoryManager>().StartingItems = new List<GameObject>(content.StartingItems);
			return pc;
		}

		static GameController BuildGameController(Content content)
		{
			GameObject go = Blueprint.Build("GameController", typeof(InputController), typeof(GameController), typeof(GameStateManager),
				typeof(CombatController), typeof(TargetSelector), typeof(ComboMeter), typeof(MatchmakingController), typeof(MultiplayerController));
			var gc = go.GetComponent<GameController>();
			gc.Matchmaking = go.GetComponent<MatchmakingController>();
			gc.MultiplayerController = go.GetComponent<MultiplayerController>();
			gc.WorldData = Blueprint.Child<WorldData>(go, "WorldData");
			gc.OptionsManager = Blueprint.Child<OptionsManager>(go, "OptionsManager");
			gc.SaveGameManager = Blueprint.Child<SaveGameManager>(go, "SaveGameManager");
			gc.ProgressManager = Blueprint.Child<ProgressManager>(go, "ProgressManager");
			gc.Prefabs = Blueprint.Child<Prefabs>(go, "Prefabs");
			gc.Audio = Blueprint.Child<AudioController>(go, "AudioController");
			gc.SFX = Blueprint.Child<SFXController>(go, "SFXController");
			foreach (Component c in new Component[] { gc.Audio, gc.SFX })   // the themes and sound effects
				foreach (System.Reflection.FieldInfo f in c.GetType().GetFields())
					if (f.FieldType == typeof(AudioClip))
						f.SetValue(c, AudioClip.Create(f.Name, 600000, 2, 1000, false));   // blank, as every clip here: ten minutes at 1000 samples a second
			gc.MonsterJournalList = new List<GameObject>(content.Monsters);
			gc.WorldData.Referenceables = new List<Referenceable>(content.Referenceables);
			gc.WorldData.Maps = new List<MapData>(content.Maps);
			var combat = go.GetComponent<CombatController>();
			combat.DefaultActions = new List<GameObject>(content.DefaultActions);
			combat.ComboMeter = go.GetComponent<ComboMeter>();
			gc.Prefabs.MaleAnimation = Art.Library;
			gc.Prefabs.FemaleAnimation = Art.Library;
			return gc;
		}

		static CameraController BuildCamera()
		{
			var rig = new GameObject("CameraRig");
			GameObject cam = Blueprint.Build("MainCamera", typeof(CameraController), typeof(tk2dCamera), typeof(CameraBlurTween), typeof(PixelCamera2D), typeof(Camera));
			cam.tag = "MainCamera";
			cam.transform.SetParent(rig.transform, false);
			var uiOrigin = new GameObject("UIOrigin");
			uiOrigin.transform.SetParent(cam.transform, false);
			var controller = cam.GetComponent<CameraController>();
			controller.CamContainer = rig;
			Fields.Set(controller, "finalCamera", cam.GetComponent<Camera>());
			Fields.Set(controller, "UIOrigin", uiOrigin.transform);
			return controller;
		}
	}
}
