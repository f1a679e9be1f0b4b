using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

public class NpcServiceTests
{
	static InventoryManager Inventory { get { return PlayerController.Instance.Inventory; } }

	[Fact]
	public void TheTraderSellsAtItsPriceAndBuysBackAtThirtyPercent()
	{
		GameHost host = World.Boot();
		CraftMaterial potion = NpcStage.Item<CraftMaterial>("Test Potion", 150);
		var talk = new InteractTrigger();
		talk.Then(new TradeAction());
		NpcStage.Npc(talk).AddComponent<TradeInventory>().TradeItems = new List<GameObject> { potion.gameObject };
		int gold = PlayerController.Instance.Gold;

		NpcStage.Press(host, "Interact");
		NpcStage.Press(host, "Confirm");            // Buy
		NpcStage.Shows(host, "Test Potion");
		NpcStage.Press(host, "Confirm");
		NpcStage.Press(host, "Right");              // quantity 2
		NpcStage.Shows(host, "= 300");
		NpcStage.Press(host, "Confirm");
		NpcStage.Press(host, "Cancel");             // back to Buy / Sell / Cancel
		NpcStage.Press(host, "Down");
		NpcStage.Press(host, "Confirm");            // Sell
		UIController.Instance.TradeMenu.MenuList.SelectDisplayable(Inventory.CraftMaterials.Find(i => i.Item == potion));
		NpcStage.Press(host, "Confirm");
		NpcStage.Press(host, "Confirm");            // one of them
		NpcStage.Press(host, "Cancel", 2);

		Assert.Equal(gold - 300 + 45, PlayerController.Instance.Gold);
		Assert.Equal(1, Inventory.GetItemQuantity(potion));
		Assert.True(GameStateManager.Instance.IsExploring());
		Assert.DoesNotContain(host.ScreenText(), t => t == "Sell" || t.StartsWith(PlayerController.Instance.Gold + "^"));   // the closed menu's header and gold
		World.NoExceptions(host);
	}

	[Fact]
	public void TheBlacksmithUpgradesEquipmentForItsMaterials()
	{
		GameHost host = World.Boot();
		CraftMaterial ore = NpcStage.Item<CraftMaterial>("Ore");
		Equipment sword = NpcStage.Item<Equipment>("Sword"), sword2 = NpcStage.Item<Equipment>("Sword");
		sword.UpgradesTo = sword2.gameObject;
		sword.UpgradeMaterials = new List<ItemQuantity> { new ItemQuantity { Item = ore.gameObject, Quantity = 2 } };
		sword.Initialize();
		Monster monster = PlayerController.Instance.Monsters.Active[0];
		monster.Equipment.Equip(sword, EquipmentManager.EquipmentSlot.Weapon);
		Inventory.AddItem(ore, 3);
		var talk = new InteractTrigger();
		talk.Then(new UpgradeAction());
		NpcStage.Npc(talk);

		NpcStage.Press(host, "Interact");
		NpcStage.Press(host, "Confirm");            // the sword
		NpcStage.Shows(host, "Upgrade?");
		NpcStage.Press(host, "Confirm");            // Ok
		NpcStage.Shows(host, "Sword+1");
		NpcStage.Press(host, "Cancel");

		Assert.Same(sword2, monster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon));
		Assert.Equal(1, Inventory.GetItemQuantity(ore));
		Assert.True(GameStateManager.Instance.IsExploring());
		World.NoExceptions(host);
	}

	[Fact]
	public void TheRenamerGivesAMonsterTheTypedName()
	{
		GameHost host = World.Boot();
		NpcStage.Npc<MonsterRenamerNPC>();
		Monster monster = PlayerController.Instance.Monsters.Active[0];

		NpcStage.Press(host, "Interact");
		NpcStage.Read(host);
		NpcStage.Read(host);
		NpcStage.Press(host, "Confirm");            // "Rename a monster?"
		IngameMenuController.Instance.MonsterSelector.MenuList.SelectDisplayable(monster);
		NpcStage.Press(host, "Confirm");
		NpcStage.Shows(host, "Rename Monster");
		Input.Type(new string('\b', monster.GetName().Length) + "Rex\n");   // on the keyboard the name is typed
		host.RunFrames(12);
		NpcStage.Press(host, "Confirm");            // "Name Rex?"

		Assert.Equal("Rex", monster.GetName());
		Assert.True(GameStateManager.Instance.IsExploring());
		Assert.DoesNotContain(host.ScreenText(), t => t == "Renaming" || t == "Choose monster to rename" || t == "Rename Monster");   // closed popup, selector, name menu
		World.NoExceptions(host);
	}

	[Fact]
	public void TheFarmKeepsAMonsterLeftThere()
	{
		GameHost host = World.Boot();
		ProgressManager.Instance.SetBool("SpokeToFarmer", true);
		NpcStage.Npc<FarmNPC>();
		Monster monster = PlayerController.Instance.Monsters.Inactive[0];

		NpcStage.Press(host, "Interact");
		NpcStage.Read(host);
		NpcStage.Press(host, "Confirm");            // Leave monster
		IngameMenuController.Instance.MonsterSelector.MenuList.SelectDisplayable(monster);
		NpcStage.Press(host, "Confirm");
		NpcStage.Press(host, "Cancel", 2);          // the selector, then the farm's menu

		Assert.Contains(monster, PlayerController.Instance.Monsters.FarmMonsters);
		Assert.DoesNotContain(monster, PlayerController.Instance.Monsters.Inactive);
		Assert.True(monster.gameObject.activeInHierarchy);
		Assert.True(GameStateManager.Instance.IsExploring());
		Assert.DoesNotContain("Monster Farm", host.ScreenText());   // the closed multi-choice popup's title
		World.NoExceptions(host);
	}
}
