using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

public class InventoryTests
{
	/// <summary>Gives the player the item and opens the in-game menu's inventory on the item's category (0 eggs, 1 consumables, 2 food).</summary>
	public static void Open(GameHost host, BaseItem item, int category)
	{
		World.Player.Inventory.AddItem(item);
		JobKit.Menu(host, 0);
		for (int i = 0; i < category; i++)
			JobKit.Press(host, "RightMonster");
	}

	static int Owned(BaseItem item) { return World.Player.Inventory.GetItemQuantity(item); }

	[Fact]
	public void FoodFedToAChosenMonsterRaisesItsStatAndIsUsedUp()
	{
		GameHost host = World.Boot();
		Food cake = JobKit.Asset<Food>(3201, f => { f.Name = "Cake"; f.Stat = EStat.Attack; f.Amount = 7f; });
		Monster monster = World.Player.Monsters.Active[0];
		int attack = monster.CurrentStats.attack;
		Open(host, cake, 2);
		JobKit.Press(host, "Confirm");   // the cake: choose a monster
		JobKit.Press(host, "Confirm");   // the first one
		Assert.Equal(new[] { cake }, monster.RecentMeals);
		Assert.True(monster.CurrentStats.attack > attack);
		Assert.Equal(0, Owned(cake));
		World.NoExceptions(host);
	}

	[Fact]
	public void HatchingAnEggAddsItsMonsterAndUsesTheEgg()
	{
		GameHost host = World.Boot();
		Egg egg = JobKit.Asset<Egg>(3202, e => e.Monster = host.Content.Monsters[4]);
		int owned = World.Player.Monsters.TotalCount;
		Open(host, egg, 0);
		JobKit.Press(host, "Confirm");        // "Hatch Testling 5 Egg?"
		JobKit.Press(host, "Confirm", 300);   // the hatching
		JobKit.Press(host, "Confirm");        // "Hatched a Testling 5!": the name menu
		Input.Type("\n");                    // the offered name, as typed
		host.RunFrames(20);
		JobKit.Press(host, "Confirm");        // "Name Testling 5?"
		Monster hatched = World.Player.Monsters.RecentlyAddedMonster;
		Assert.Equal(host.Content.Monsters[4].GetComponent<Monster>().ID, hatched.ID);
		Assert.Equal(owned + 1, World.Player.Monsters.TotalCount);
		Assert.Equal(0, Owned(egg));
		World.NoExceptions(host);
	}

	[Fact]
	public void CraftBoxGivesARareAndCommonRewardsAndIsUsedUp()
	{
		GameHost host = World.Boot();
		var rewards = new List<GameObject> { host.Content.Reward };
		CraftBox box = JobKit.Asset<CraftBox>(3203, b => b.Rewards = new List<CraftBox.RewardDefine> { new CraftBox.RewardDefine { CommonRewards = rewards, RareRewards = rewards } });
		Open(host, box, 1);
		JobKit.Press(host, "Confirm");   // "Open Craft Box?"
		JobKit.Press(host, "Confirm");
		Assert.InRange(Owned(host.Content.Reward.GetComponent<BaseItem>()), 2, 3);   // one rare, one or two common
		Assert.Equal(0, Owned(box));
		JobKit.Press(host, "Confirm");   // the rewards: back to the inventory
		Assert.True(IngameMenuController.Instance.Inventory.MenuList.IsSelecting);
		World.NoExceptions(host);
	}

	[Fact]
	public void CrystalShardTeleportsToTheStrongholdsTeleporterAndIsUsedUp()
	{
		GameHost host = World.Boot();
		EngineLoop.RegisterScene(Content.TestArea, () =>   // the stronghold (the test area) with the teleporter a shard brings you to
		{
			TestAreaScene.Build(host.Content);
			GameObject teleporter = Blueprint.Build("Teleporter", typeof(GameController).Assembly.GetType("Teleporter"));
			teleporter.tag = "Teleporter";
			teleporter.transform.position = new Vector3(400f, 48f);
		});
		CrystalShard shard = JobKit.Asset<CrystalShard>(3204, s => { s.TeleportSceneName = Content.TestArea; s.SpecialHandlingScenes = new List<string>(); });
		Open(host, shard, 1);
		JobKit.Press(host, "Confirm");        // "Teleport back to Keeper's Stronghold?"
		JobKit.Press(host, "Confirm", 5);
		Assert.Equal(GameController.SceneChangeType.Teleport, GameController.Instance.ChangeType);
		Assert.Equal(0, Owned(shard));
		host.RunFrames(120);
		Assert.True(GameStateManager.Instance.IsExploring());
		Assert.InRange(World.Player.PlayerPosition.x, 390f, 410f);
		World.NoExceptions(host);
	}
}
