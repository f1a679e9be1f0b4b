using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
	/// <summary>What the blank objects of the wiring carry: the components a GameObject field's users fetch from it, the size of
	/// the fixed arrays the game indexes, which fields hold prefabs, and which types are never made up.</summary>
	public static class Blueprint
	{
		// "Owner.Field" or "Field" -> size of a fixed array the game indexes.
		static readonly Dictionary<string, int> arraySizes = new Dictionary<string, int>
		{
			{ "Summaries", 6 }, { "Monsters", 6 }, { "Enemies", 6 }, { "Stars", 6 }, { "monsterPortraits", 3 }, { "manaBars", 3 },
			{ "Credits.Content", 2 }, { "SaveGameSlot.Monsters", 6 }, { "ExpScreen.ExpSummaries", 6 },
			{ "NameMenu.CharacterKeys", NameMenuKeys.Characters.Length }, { "MonsterTeamMenuItem.Portraits", 6 },
			{ "EquipmentMenu.InventoryItems", 6 }, { "SkillTreeView.Icons", 5 },
			{ "StatusMenu.Equipment", 5 }, { "StatusMenu.Food", 3 },   // a monster's five equipment slots, its three recent meals
			{ "BaseStatIcon.bars", 40 },   // one bar a point: room for the test monsters' base stats (30 at most) and bonuses
		};

		// "Via/Field", "Owner.Field" or "Field" -> components of the GameObject a GameObject field names (Via: the field the
		// owner was made for; each menu's list makes its own kind of item).
		static readonly Dictionary<string, Type[]> gameObjectParts = new Dictionary<string, Type[]>
		{
			{ "MenuItemPrefab", new[] { typeof(MenuListItem) } },
			{ "CombatUIController.Menu/MenuItemPrefab", new[] { typeof(MenuListItem), typeof(CombatMenuItem) } },   // its list is on its object
			{ "CombatUIController.LevelSelect/MenuItemPrefab", new[] { typeof(MenuListItem), typeof(CombatMenuItem) } },   // its list is on its object
			{ "MonsterSelector.MenuList/MenuItemPrefab", new[] { typeof(MenuListItem), typeof(MonsterSelectorView) } },
			{ "UIController.ChampionChallenge/MenuItemPrefab", new[] { typeof(MenuListItem), typeof(ChampionSummary) } },  // its list is on its object
			{ "DuelChallengeMenu.MenuList/MenuItemPrefab", new[] { typeof(MenuListItem), typeof(DuelChallengeMenuItem) } },
			{ "SkillMenu.SkillBackgroundPrefab", new[] { typeof(SkillTreeView) } },
			{ "CombatController.ChampionHealthBarPrefab", new[] { typeof(HealthBar) } },
			{ "BuffView.IconPrefab", new[] { typeof(SpecialBuffView) } },
			{ "MonsterShiftMenu.LightShiftAnim", new[] { typeof(AnimElement) } },
			{ "MonsterShiftMenu.DarkShiftAnim", new[] { typeof(AnimElement) } },
			{ "BackupMonsterList.MonsterViewPrefab", new[] { typeof(BackupMonsterView) } },
			// played through AnimElement.PlayAnimElement
			{ "Prefabs.BleedProcEffect", new[] { typeof(AnimElement) } },
			{ "Prefabs.BurnProcEffect", new[] { typeof(AnimElement) } },
			{ "Prefabs.CongealProcEffect", new[] { typeof(AnimElement) } },
			{ "Prefabs.RemoveBuffVisual", new[] { typeof(AnimElement) } },
			{ "Prefabs.ShieldProc", new[] { typeof(AnimElement) } },
			{ "Prefabs.ShockProcAnimElement", new[] { typeof(AnimElement) } },
			{ "Prefabs.SidekickProcEffect", new[] { typeof(AnimElement) } },
			{ "Prefabs.SmokeBomb", new[] { typeof(AnimElement) } },
			{ "Prefabs.TanukiAppearEffect", new[] { typeof(AnimElement) } },
			{ "SaveGameMenu.MenuList/MenuItemPrefab", new[] { typeof(MenuListItem), typeof(SaveGameSlot) } },
			{ "StatusMenu.SkillMenu/MenuItemPrefab", new[] { typeof(MenuListItem), typeof(StatusSkillMenuItem) } },
			{ "StatusMenu.BaseSkillMenu/MenuItemPrefab", new[] { typeof(MenuListItem), typeof(StatusSkillMenuItem) } },
			{ "IngameMenuController.TeamMenu/MenuItemPrefab", new[] { typeof(MenuListItem), typeof(MonsterTeamMenuItem) } },  // its list is on its object
			{ "MinimapTileView.Teleporter", new[] { typeof(TeleportSelectable) } },
			{ "Leaderboard.Menu/MenuItemPrefab", new[] { typeof(MenuListItem), typeof(LeaderboardEntryView) } },
			{ "Pager", new[] { typeof(Pager) } },
			{ "SelectionArrow", new[] { typeof(tk2dSprite) } },
			{ "NameMenu.PlayerSprite", new[] { typeof(tk2dSpriteAnimator) } },
			{ "DialogueView.Portrait", new[] { typeof(MonsterPortrait) } },
			{ "UpgradeMenu.ItemList/MenuItemPrefab", new[] { typeof(MenuListItem), typeof(UpgradeMenuItem) } },
			{ "Prefabs.DamageNormal", new[] { typeof(DamageNumber) } },
			{ "Prefabs.DamageCritical", new[] { typeof(DamageNumber) } },
			{ "Prefabs.DamageHeal", new[] { typeof(DamageNumber) } },
			{ "Prefabs.DamageHealCritical", new[] { typeof(DamageNumber) } },
			{ "Prefabs.DamageShield", new[] { typeof(DamageNumber) } },
			{ "Prefabs.DamageMana", new[] { typeof(DamageNumber) } },
			{ "Prefabs.MonsterDyingEffectNormal", new[] { typeof(ParticleSystem) } },
			{ "BuffInfoOverlay.BuffViewPrefab", new[] { typeof(BuffInfo) } },   // the overlay reads a BuffInfo from it
		};

		// Prefab keys (as above) -> what the prefab's wired parts further carry.
		static readonly Dictionary<string, Action<GameObject>> finishers = new Dictionary<string, Action<GameObject>>
		{
			{ "CombatUIController.Menu/MenuItemPrefab", go => Add(go.GetComponent<MenuListItem>().Text.gameObject, typeof(TextFontAdjuster)) },
			{ "CombatUIController.LevelSelect/MenuItemPrefab", go => Add(go.GetComponent<MenuListItem>().Text.gameObject, typeof(TextFontAdjuster)) },
			{ "MonsterArmyMenu.DonateMonsterMenu/MenuItemPrefab", go => new Wiring().Fill(Add(go.GetComponent<MenuListItem>().IconGO, typeof(MonsterPortrait))) },
		};

		// "Owner.Field" of GameObject fields that name the owner's own object.
		static readonly HashSet<string> selfFields = new HashSet<string> { "UIOpeningAnim.RootElement" };

		// Component type (and its subclasses) -> further components its users fetch from its GameObject.
		static readonly Dictionary<Type, Type[]> companions = new Dictionary<Type, Type[]>
		{
			{ typeof(PopupController), new[] { typeof(UIOpeningAnim) } },
			{ typeof(PagedMenuList), new[] { typeof(MenuList) } },
			{ typeof(tk2dTextMesh), new[] { typeof(MeshRenderer) } },
			{ typeof(tk2dBaseSprite), new[] { typeof(MeshRenderer) } },
			{ typeof(Localizer), new[] { typeof(tk2dTextMesh) } },
			{ typeof(tk2dSpriteAnimator), new[] { typeof(tk2dBaseSprite) } },
			{ typeof(MonsterStartCombatSummary), new[] { typeof(ColorTweenOverwriter), typeof(MenuListItem) } },   // its MenuItem is itself
			{ typeof(CombatItemMenu), new[] { typeof(MenuList) } },   // its list is on its object (Open never activates it)
			{ typeof(CombatMenuItem), new[] { typeof(MenuListItem) } },
			{ typeof(CombatMenu), new[] { typeof(tk2dSlicedSprite), typeof(MenuList) } },   // its list is on its object: closing the list hides the portraits and mana bars
			{ typeof(ResultScreen), new[] { typeof(tk2dSprite) } },
			{ typeof(DamageNumber), new[] { typeof(tk2dTextMesh) } },
			{ typeof(LevelUpAnim), new[] { typeof(tk2dTextMesh) } },
			{ typeof(BuffInfo), new[] { typeof(tk2dBaseSprite) } },
			{ typeof(TextFontAdjuster), new[] { typeof(tk2dTextMesh) } },
			{ typeof(TextLengthLimiter), new[] { typeof(tk2dTextMesh) } },
			{ typeof(ChooseCharacterMenu), new[] { typeof(MenuList) } },
			{ typeof(NameMenu), new[] { typeof(MenuList) } },
			{ typeof(OptionsMenu), new[] { typeof(UIOpeningAnim) } },
			{ typeof(DialogueView), new[] { typeof(UIOpeningAnim) } },
			{ typeof(MonsterMenuItem), new[] { typeof(MenuListItem) } },
			{ typeof(TradePopup), new[] { typeof(MenuList) } },
			{ typeof(TalkMenu), new[] { typeof(MenuList) } },
			{ typeof(MonsterTeamMenu), new[] { typeof(MenuList) } },
			{ typeof(ChampionChallengeMenu), new[] { typeof(MenuList) } },
			{ typeof(InventoryMenu), new[] { typeof(MenuList) } },
			{ typeof(MonsterShiftMenu), new[] { typeof(MenuList) } },
			{ typeof(SkillMenu), new[] { typeof(UIOpeningAnim) } },
			{ typeof(EquipmentMenu), new[] { typeof(UIOpeningAnim) } },
			{ typeof(Leaderboard), new[] { typeof(UIOpeningAnim) } },
			{ typeof(OnlineArenaMenu), new[] { typeof(MenuList) } },   // its list is on its object; the popup's list is set apart in MainScene
			{ typeof(StatusMenu), new[] { typeof(UIOpeningAnim) } },   // opening it turns its own object on
			{ typeof(IngameMenuSummary), new[] { typeof(MenuList) } },   // its list is on its object: closing the list hides it all
			{ typeof(TradeMenu), new[] { typeof(MenuList) } },   // its list is on its object: closing the list hides its header and gold
			{ typeof(MultiChoicePopup), new[] { typeof(MenuList) } },   // its list is on its object: closing the list hides its title
			{ typeof(OptionPopup), new[] { typeof(MenuList) } },   // its list is on its object: closing the list hides its header
			{ typeof(LevelSelectMenu), new[] { typeof(MenuList) } },   // its list is on its object (Open never activates it)
			{ typeof(MonsterArmyMenu), new[] { typeof(UIOpeningAnim) } },   // closing it scales its own object flat, info text and all
		};

		// Owner type -> its GameObject field the owner's other parts are built under (the game hides that one to hide them all).
		static readonly Dictionary<Type, string> rootFields = new Dictionary<Type, string>
		{
			{ typeof(MonsterSummary), "Root" }, { typeof(PlayerSummary), "Root" }, { typeof(MonsterStartCombatSummary), "Root" },
			{ typeof(MonsterSelector), "MonstersRoot" },
		};

		// Base field types -> the plain kind made for them.
		static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>
		{
			{ typeof(tk2dBaseSprite), typeof(tk2dSprite) },
			{ typeof(MonsterMenuItem), typeof(MonsterSummary) },   // the per-monster menu shows its monster's summary
		};

		// Field names -> the kind its users need (MenuListItem.background: its Background is the sliced sprite that lists size).
		static readonly Dictionary<string, Type> fieldKinds = new Dictionary<string, Type>
		{
			{ "background", typeof(tk2dSlicedSprite) },
		};

		// Gameplay types the game assigns at run time (never made up).
		static readonly Type[] runtimeTypes = { typeof(Referenceable), typeof(ScriptNode), typeof(MonsterEncounter) };

		// Types whose object stays inactive until the game turns it on.
		static readonly Type[] startInactive = { typeof(DirectKeyboardSupport) };

		static readonly Assembly Game = typeof(GameController).Assembly;

		static readonly Type[] owningControllers = { typeof(UIController), typeof(IngameMenuController), typeof(CombatUIController) };

		/// <summary>The size of a fixed array or list (by Owner.Field or field name) the game indexes, or 0.</summary>
		public static int ArraySize(Type owner, string field)
		{
			int size;
			return arraySizes.TryGetValue(owner.Name + "." + field, out size) || arraySizes.TryGetValue(field, out size) ? size : 0;
		}

		/// <summary>Completes a wired prefab made for the field (see finishers).</summary>
		public static void Finish(string via, string field, GameObject prefab)
		{
			Action<GameObject> finish;
			if (via != null && finishers.TryGetValue(via + "/" + field, out finish))
				finish(prefab);
		}

		public static bool IsSelf(Type owner, string field) { return selfFields.Contains(owner.Name + "." + field); }

		/// <summary>The owner's GameObject field its other parts go under, or null.</summary>
		public static string RootField(Type owner)
		{
			string field;
			return rootFields.TryGetValue(owner, out field) ? field : null;
		}

		public static bool LeftNull(Type t)
		{
			foreach (Type r in runtimeTypes)
				if (r.IsAssignableFrom(t))
					return true;
			return false;
		}

		public static bool IsPrefabField(Type owner, string field)
		{
			return owner == typeof(Prefabs) || field.Contains("Prefab") || field.EndsWith("Effect", StringComparison.Ordinal) || field == "FollowerClass"
				|| owner == typeof(MonsterShiftMenu) && field.EndsWith("ShiftAnim", StringComparison.Ordinal);
		}

		/// <summary>The owner's list field a paged list field pages: PagedX pages X, unless the scene pairs them otherwise.</summary>
		public static string PagedListField(Type owner, string field)
		{
			return owner == typeof(EquipmentMenu) && field == "PagedInventoryMenu" ? "InventoryEquipment" : field.Substring("Paged".Length);
		}

		/// <summary>The menus of the UI controllers (game types, not their texts and sprites): one of each, which every field of
		/// its type refers to.</summary>
		public static bool IsShared(Type owner, Type t)
		{
			return Array.IndexOf(owningControllers, owner) >= 0 && t.Assembly == Game;
		}

		/// <summary>A type with a static Instance of its own: the host builds the one there is.</summary>
		public static bool IsSingleton(Type t)
		{
			PropertyInfo p = t.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public);
			return p != null && p.PropertyType == t;
		}

		/// <summary>The components of the object made for a field of type t, or null to leave the field null. via is the
		/// "OwnerType.Field" the owner itself was made for (null for objects the host built).</summary>
		public static Type[] ComponentsFor(string via, Type owner, string field, Type t)
		{
			Type[] parts;
			if (t == typeof(GameObject) || t == typeof(Transform))
			{
				if (via != null && gameObjectParts.TryGetValue(via + "/" + field, out parts)
					|| gameObjectParts.TryGetValue(owner.Name + "." + field, out parts) || gameObjectParts.TryGetValue(field, out parts))
					return parts;
				// XPrefab holds the game's component X, if there is one.
				Type named = field.EndsWith("Prefab", StringComparison.Ordinal) ? Game.GetType(field.Substring(0, field.Length - 6)) : null;
				return named != null && typeof(Component).IsAssignableFrom(named) && !named.IsAbstract && !LeftNull(named) ? new[] { named } : Type.EmptyTypes;
			}
			Type made;
			if (fieldKinds.TryGetValue(field, out made) && t.IsAssignableFrom(made) || concrete.TryGetValue(t, out made))
				return new[] { made };
			return t.IsAbstract ? null : new[] { t };
		}

		/// <summary>A GameObject with the components (and the ones they require), art dressed.</summary>
		public static GameObject Build(string name, params Type[] components)
		{
			var go = new GameObject(name);
			foreach (Type t in components)
				Add(go, t);
			foreach (Type t in components)
				if (Array.IndexOf(startInactive, t) >= 0)
					go.SetActive(false);
			return go;
		}

		public static Component Add(GameObject go, Type t)
		{
			Component c = go.GetComponent(t);
			if (c != null && c.GetType() == t)
				return c;
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.GetComponent(r.m_Type0) == null && !r.m_Type0.IsAbstract)
					Add(go, r.m_Type0);
			c = go.AddComponent(t);
			foreach (KeyValuePair<Type, Type[]> companion in companions)
				if (companion.Key.IsAssignableFrom(t))
					foreach (Type other in companion.Value)
						if (go.GetComponent(other) == null)
							Add(go, concrete.ContainsKey(other) ? concrete[other] : other);
			Art.Dress(c);
			if (c is MenuList || c is MenuListItem)
				RestingTweens(go);
			return c;
		}

		/// <summary>A list and its items carry their scale and position tweens from the start, at rest: the tweens wake with the
		/// object, so when a list first opens while its menu is hidden (the evolve menu, the reward popup after a victory), their
		/// Awake, which applies TweenData, doesn't undo the list's opening tween once the menu shows.</summary>
		static void RestingTweens(GameObject go)
		{
			if (go.GetComponent<ScaleTween>() != null)
				return;
			ScaleTween scale = go.AddComponent<ScaleTween>();
			scale.TweenData = new ScaleTween.ScaleTweenData { startScale = Vector3.one, endScale = Vector3.one };
			scale.enabled = false;
			go.AddComponent<PositionTween>().enabled = false;
		}

		public static T Add<T>(GameObject go) where T : Component { return (T)Add(go, typeof(T)); }

		/// <summary>A child object of the parent carrying the component.</summary>
		public static T Child<T>(GameObject parent, string name) where T : Component
		{
			GameObject go = Build(name, typeof(T));
			go.transform.SetParent(parent.transform, false);
			return go.GetComponent<T>();
		}
	}
}
