using System.Collections.Generic;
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
			IngameMenus(ui.IngameMenu);
		}

		/// <summary>What the in-game menus' objects hold so that each entry can be reached.</summary>
		static void IngameMenus(IngameMenuController menu)
		{
			foreach (MenuListItem slot in menu.Equipment.InventoryItems)
				slot.DisplayWhenEmpty = true;                       // an empty equipment slot shows "empty" and can be chosen
			menu.ShiftSelector.MenuList.MaxItemsPerList = 1;        // the light and dark views side by side, a list each
			menu.BaseMenu.MenuList.SpecialBehaviorOnHorizontalBounds = true;  // Left/Right go over to the monster summaries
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
