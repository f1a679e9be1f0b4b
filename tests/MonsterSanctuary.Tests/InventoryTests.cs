using Host;
using UnityEngine;
using Xunit;

public class InventoryTests
{
	/// <summary>The item of that name among the test game's starting items (the host's).</summary>
	public static T Held<T>(GameHost host, string name) where T : BaseItem
	{
		return host.Content.StartingItems.Find(g => g.name == name).GetComponent<T>();
	}

	/// <summary>Opens the in-game menu's inventory on the item's category (0 eggs, 1 consumables, 2 food) and highlights the item.</summary>
	public static void Open(GameHost host, BaseItem item, int category)
	{
		JobKit.Menu(host, 0);
		for (int i = 0; i < category; i++)
			JobKit.Press(host, "RightMonster");
		Highlight(host, item);
	}

	public static void Highlight(GameHost host, BaseItem item)
	{
		MenuList list = IngameMenuController.Instance.Inventory.MenuList;
		for (int i = 0; i < 8 && ((InventoryItem)list.CurrentSelected.Displayable).Item != item; i++)
			JobKit.Press(host, "Down", 10);
		Assert.Same(item, ((InventoryItem)list.CurrentSelected.Displayable).Item);
	}

	static int Owned(BaseItem item) { return World.Player.Inventory.GetItemQuantity(item); }

	[Fact]
	public void FoodFromAMonstersMenuRaisesItsStatAndIsUsedUp()
	{
		GameHost host = World.Boot();
		Food cake = Held<Food>(host, "Test Food");
		Monster monster = World.Player.Monsters.Active[0];
		int attack = monster.CurrentStats.attack;
		JobKit.Press(host, "Menu");
		JobKit.Press(host, "Right");     // over to the first monster's summary
		JobKit.Press(host, "Confirm");   // its menu: Equipment, Skills, Status, Food, Items
		Assert.Same(monster, IngameMenuController.Instance.MonsterMenu.Monster.GetMonster());
		for (int i = 0; i < 3; i++)
			JobKit.Press(host, "Down", 10);
		JobKit.Press(host, "Confirm");   // the food
		JobKit.Press(host, "Confirm");   // fed to this monster
		Assert.Equal(new[] { cake }, monster.RecentMeals);
		Assert.True(monster.CurrentStats.attack > attack);
		Assert.Equal(0, Owned(cake));
		World.NoExceptions(host);
	}

	[Fact]
	public void HatchingAnEggAddsItsMonsterAndUsesTheEgg()
	{
		GameHost host = World.Boot();
		Egg egg = Held<Egg>(host, "Test Egg");
		int owned = World.Player.Monsters.TotalCount;
		Open(host, egg, 0);
		JobKit.Press(host, "Confirm");        // "Hatch Testling 5 Egg?"
		JobKit.Press(host, "Confirm", 300);   // the hatching
		JobKit.Press(host, "Confirm");        // "Hatched a Testling 5!": the name menu
		Input.Type("\n");                    // the offered name, as typed
		host.RunFrames(20);
		JobKit.Press(host, "Confirm");        // "Name Testling 5?"
		Monster hatched = World.Player.Monsters.RecentlyAddedMonster;
		Assert.Equal(egg.Monster.GetComponent<Monster>().ID, hatched.ID);
		Assert.Equal(owned + 1, World.Player.Monsters.TotalCount);
		Assert.Equal(0, Owned(egg));
		World.NoExceptions(host);
	}

	[Fact]
	public void CraftBoxGivesARareAndCommonRewardsAndIsUsedUp()
	{
		GameHost host = World.Boot();
		CraftBox box = Held<CraftBox>(host, "Test Craft Box");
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
		CrystalShard shard = Held<CrystalShard>(host, "Test Crystal Shard");
		Open(host, shard, 1);
		JobKit.Press(host, "Confirm");        // "Teleport back to Keeper's Stronghold?"
		JobKit.Press(host, "Confirm", 5);
		Assert.Equal(GameController.SceneChangeType.Teleport, GameController.Instance.ChangeType);
		Assert.Equal(0, Owned(shard));
		host.RunFrames(120);
		Assert.True(GameStateManager.Instance.IsExploring());
		Assert.Equal(TestAreaScene.TeleporterPosition.x, World.Player.PlayerPosition.x);   // at the stronghold's (the test area's) teleporter
		World.NoExceptions(host);
	}
}
