using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	/// <summary>The prefab assets the boot paths need, in the plainest form the game accepts: nine test monsters (the
	/// GameController's MonsterJournalList), their skills, a default weapon, a reward item, the five combat default
	/// actions, the follower and the test area's map data. Every Referenceable has its own ID.</summary>
	public sealed class Content
	{
		public const string TestArea = "KeeperStronghold_CenterStairwell";
		public const string IntroArea = "MountainPath_Intro";

		public readonly List<GameObject> Monsters = new List<GameObject>();
		public readonly List<GameObject> DefaultActions = new List<GameObject>();
		public readonly List<Referenceable> Referenceables = new List<Referenceable>();
		public readonly List<MapData> Maps = new List<MapData>();
		public GameObject Weapon;
		public GameObject Reward;
		public GameObject Follower;
		public MapData TestAreaMap;
		public MapData IntroAreaMap;
		/// <summary>The player's starting items (InventoryManager.StartingItems), one of each kind the jobs use (see Items).</summary>
		public readonly List<GameObject> StartingItems = new List<GameObject>();

		public Content()
		{
			string[] defaults = { "Attack", "Item", "Enemy Info", "Switch", "Forfeit" };
			for (int i = 0; i < defaults.Length; i++)
				DefaultActions.Add(Skill(4001 + i, defaults[i], i == 0, true));
			GameObject strike = Skill(2001, "Strike", true, false);
			GameObject heavyStrike = Skill(2002, "Heavy Strike", true, false);
			Weapon = Asset("Test Weapon", typeof(Equipment));
			Equipment weapon = Weapon.GetComponent<Equipment>();
			weapon.ID = 3001;
			weapon.Name = "Test Weapon";
			weapon.Type = Equipment.EquipmentType.Weapon;
			Reward = Asset("Test Material", typeof(CraftMaterial));
			CraftMaterial reward = Reward.GetComponent<CraftMaterial>();
			reward.ID = 3002;
			reward.Name = "Test Material";
			Referenceables.Add(weapon);
			Referenceables.Add(reward);
			for (int i = 0; i < 9; i++)
				Monsters.Add(Monster(1001 + i, "Testling " + (i + 1), strike, heavyStrike));
			MonsterFamiliar familiar = Blueprint.Add<MonsterFamiliar>(Monsters[0]);   // the first monster a game gets is its familiar
			familiar.FamiliarType = EFamiliar.Wolf;
			familiar.FamiliarTypeName = "Spectral Wolf";
			Follower = Asset("Follower", typeof(PlayerFollower), typeof(tk2dSprite), typeof(tk2dSpriteAnimator), typeof(NPC));
			PlayerFollower follower = Follower.GetComponent<PlayerFollower>();
			follower.Sprite = Follower.GetComponent<tk2dSprite>();
			follower.Animator = Follower.GetComponent<tk2dSpriteAnimator>();
			GameObject mapArea = Asset("Keeper Stronghold", typeof(MapArea));
			mapArea.GetComponent<MapArea>().Name = "Keeper Stronghold";
			mapArea.GetComponent<MapArea>().BGM = AudioClip.Create("Keeper Stronghold", 600000, 2, 1000, false);   // the area's music, blank
			TestAreaMap = Map(TestArea, mapArea);
			TestAreaMap.HasTeleporter = true;   // in its one cell
			Maps.Add(TestAreaMap);
			IntroAreaMap = Map(IntroArea, mapArea);
			Maps.Add(IntroAreaMap);
			GameObject attackUp = Asset("Attack Up", typeof(PassiveImproveStat));   // a tier 2 passive that raises a base stat
			PassiveImproveStat raise = attackUp.GetComponent<PassiveImproveStat>();
			raise.ID = 2101;
			raise.Name = "Attack Up";
			raise.Stat = EStat.Attack;
			raise.Value = 1f;
			Referenceables.Add(raise);
			foreach (GameObject monster in Monsters)
				monster.GetComponent<SkillTree>().Tier2Skills = new List<GameObject> { attackUp };
			Items();
		}

		/// <summary>One item of each kind: a food, a healing potion (usable in combat), a smoke bomb, a crystal shard (to the test
		/// area), a craft box (of Test Materials), an egg (of Testling 5), a skill potion, a ring, a catalyst (Testling 7, the test
		/// game's first monster, into Testling 9), a shift stone and a switch stone.</summary>
		void Items()
		{
			GameObject mend = Asset("Heal", typeof(BaseAction), typeof(ActionHeal));
			BaseAction heal = mend.GetComponent<BaseAction>();
			heal.ID = 2102;
			heal.Name = "Heal";
			heal.TargetType = ETargetType.SingleAlly;
			heal.Duration = 1f;
			mend.GetComponent<ActionHeal>().HealTimings = new List<float> { 0.3f };
			Referenceables.Add(heal);
			Item<Food>(3401, "Test Food", f => { f.Stat = EStat.Attack; f.Amount = 5f; });
			Item<CombatConsumable>(3402, "Test Potion", c => { c.EffectAction = mend; c.Description = "Heals"; });
			Item<CombatConsumable>(3403, "Test Smoke Bomb", c => { c.RetreatItem = true; c.Description = "Retreat"; });
			Item<CrystalShard>(3404, "Test Crystal Shard", c => { c.TeleportSceneName = TestArea; c.SpecialHandlingScenes = new List<string>(); });
			var rewards = new List<GameObject> { Reward };
			Item<CraftBox>(3405, "Test Craft Box", c => c.Rewards = new List<CraftBox.RewardDefine> { new CraftBox.RewardDefine { CommonRewards = rewards, RareRewards = rewards } });
			Item<Egg>(3406, "Test Egg", e => e.Monster = Monsters[4]);
			Item<SkillPotion>(3407, "Test Skill Potion", p => { });
			Item<Equipment>(3408, "Test Ring", e => { e.Type = Equipment.EquipmentType.Ring; e.Defense = 5; });
			Item<Catalyst>(3409, "Test Catalyst", c => { c.BaseMonster = Monsters[6]; c.EvolveMonster = Monsters[8]; });
			Item<ShiftStone>(3410, "Test Shift Stone", s => s.StoneType = ShiftStone.EStoneType.ShiftStone);
			Item<ShiftStone>(3411, "Test Switch Stone", s => s.StoneType = ShiftStone.EStoneType.SwitchStone);
		}

		void Item<T>(int id, string name, System.Action<T> setup) where T : BaseItem
		{
			GameObject go = Asset(name, typeof(T));
			T item = go.GetComponent<T>();
			item.ID = id;
			item.Name = name;
			setup(item);
			Referenceables.Add(item);
			StartingItems.Add(go);
		}

		/// <summary>The map data of a one-screen area of the map area, with no icons, doors or encounters.</summary>
		public static MapData Map(string scene, GameObject mapArea)
		{
			return new MapData { SceneName = scene, Size = Vector2.one, MapArea = mapArea, MapIcons = new List<MapIconData>(),
				Doors = new List<DoorEntry>(), Encounters = new List<EncounterEntry>() };
		}

		GameObject Skill(int id, string name, bool damage, bool isDefault)
		{
			GameObject go = damage ? Asset(name, typeof(BaseAction), typeof(ActionDamage)) : Asset(name, typeof(BaseAction));
			BaseAction action = go.GetComponent<BaseAction>();
			action.ID = id;
			action.Name = name;
			action.TargetType = ETargetType.SingleEnemy;
			action.Duration = 1f;
			action.IsDefaultAction = isDefault;
			if (damage)
			{
				ActionDamage hit = go.GetComponent<ActionDamage>();
				hit.HitTimings = new List<float> { 0.3f };
				hit.DamageMultiplicator = 1f;
			}
			Referenceables.Add(action);
			return go;
		}

		GameObject Monster(int id, string name, GameObject baseSkill, GameObject treeSkill)
		{
			GameObject go = EngineLoop.BuildAsset(() =>
			{
				GameObject m = Blueprint.Build(name, typeof(Monster), typeof(MonsterStateManager), typeof(SkillManager), typeof(SkillTree),
					typeof(EquipmentManager), typeof(tk2dClippedSprite), typeof(tk2dSpriteAnimator), typeof(MonsterGroundBehavior), typeof(BoxCollider2D));
				GameObject explore = Blueprint.Build("ExploreAction", typeof(AttackAbility));
				explore.transform.SetParent(m.transform, false);
				m.GetComponent<Monster>().ExploreAction = explore;
				return m;
			});
			go.layer = MainScene.InteractLayer;
			AttackAbility attack = go.GetComponent<Monster>().ExploreAction.GetComponent<AttackAbility>();   // the follower's attack
			attack.Name = "Attack";
			attack.Description = "Breaks cracked walls and lights torches.";
			attack.HitTimings = new List<float> { 0.3f };
			attack.InteractableTypes = new List<InteractableType> { default(InteractableType) };
			attack.AnimElement = Asset("Attack Swing", typeof(AnimElement));   // blank: what a pushed crate reads the attack's direction from
			attack.Triggers = new List<AttackAbility.AnimElementTriggers> { new AttackAbility.AnimElementTriggers { Overrides = new List<AnimElementOverride>() } };
			go.GetComponent<BoxCollider2D>().size = new Vector2(24f, 24f);
			go.GetComponent<tk2dClippedSprite>().dimensions = new Vector2(32f, 32f);
			Monster monster = go.GetComponent<Monster>();
			monster.ID = id;
			monster.Name = name;
			var stats = new MonsterBaseStats { health = 30, attack = 10, magic = 10, defense = 10, mana = 20 };
			monster.baseStats = stats;
			monster.lightShift = stats;
			monster.darkShift = stats;
			monster.RewardsCommon = new List<GameObject> { Reward };
			monster.RewardsRare = new List<GameObject> { Reward, Reward, Reward };
			SkillManager skills = go.GetComponent<SkillManager>();
			skills.BaseSkills = new List<GameObject> { baseSkill };
			skills.AISkills = new List<GameObject> { baseSkill };
			go.GetComponent<SkillTree>().Tier1Skills = new List<GameObject> { treeSkill, baseSkill };   // the game keeps base skills in the first tier
			Referenceables.Add(monster);
			return go;
		}

		static GameObject Asset(string name, params System.Type[] components)
		{
			return EngineLoop.BuildAsset(() => Blueprint.Build(name, components));
		}
	}
}
