using Host;
using UnityEngine;
using Xunit;

public class EvolutionTests
{
	[Fact]
	public void TheTreeEvolvesTheCatalystsMonsterIntoItsFormKeepingLevelAndEquipment()
	{
		GameHost host = World.Boot();
		Monster monster = World.Player.Monsters.Active[0];
		Equipment weapon = monster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon);
		Catalyst catalyst = InventoryTests.Held<Catalyst>(host, "Test Catalyst");   // the first monster's
		GameObject evolved = catalyst.EvolveMonster;
		host.Press("Left", 20);          // to the test area's Tree of Evolution
		JobKit.Press(host, "Interact");
		JobKit.Press(host, "Confirm");   // "Present a Catalyst ..."
		Assert.Contains("Test Catalyst", host.ScreenText());
		JobKit.Press(host, "Confirm");   // the catalyst: choose a monster
		JobKit.Press(host, "Right");     // the second one is not the catalyst's
		JobKit.Press(host, "Confirm");
		Assert.Contains("No effect on that monster!", host.ScreenText());
		JobKit.Press(host, "Confirm");
		JobKit.Press(host, "Left");
		JobKit.Press(host, "Confirm");   // "Evolve the monster into Testling 9?"
		JobKit.Press(host, "Confirm", 300);
		JobKit.Press(host, "Confirm");   // "Evolved into Testling 9!"

		Monster result = World.Player.Monsters.Active[0];
		Assert.Equal(evolved.GetComponent<Monster>().ID, result.ID);
		Assert.Equal(monster.Level, result.Level);
		Assert.Same(weapon, result.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon));
		Assert.DoesNotContain(monster, World.Player.Monsters.Inactive);
		Assert.Equal(0, World.Player.Inventory.GetItemQuantity(catalyst));
		World.NoExceptions(host);
	}

	[Fact]
	public void AShiftStoneShiftsTheChosenMonsterToTheChosenSideAndASwitchStoneToTheOther()
	{
		GameHost host = World.Boot();
		Monster monster = World.Player.Monsters.Active[0];
		ShiftStone stone = InventoryTests.Held<ShiftStone>(host, "Test Shift Stone");
		ShiftStone switchStone = InventoryTests.Held<ShiftStone>(host, "Test Switch Stone");
		InventoryTests.Open(host, stone, 1);
		JobKit.Press(host, "Confirm");        // the stone: choose a monster
		JobKit.Press(host, "Confirm");        // the first: light or dark
		JobKit.Press(host, "Confirm");        // light: "Shift to Light?"
		JobKit.Press(host, "Confirm", 420);   // the shifting
		Assert.Equal(EShift.Light, monster.Shift);
		JobKit.Press(host, "Confirm");        // "... has successfully light-shifted!"
		Assert.Equal(0, World.Player.Inventory.GetItemQuantity(stone));

		JobKit.Press(host, "Cancel");         // back from the monsters to the items
		Assert.DoesNotContain(host.ScreenText(), t => t.StartsWith("Using "));   // the closed selector's header
		InventoryTests.Highlight(host, switchStone);
		JobKit.Press(host, "Confirm");        // the switch stone: choose a monster
		JobKit.Press(host, "Confirm");        // the first: the other side is offered
		JobKit.Press(host, "Confirm");        // "Switch Shift to Dark?"
		JobKit.Press(host, "Confirm", 420);
		Assert.Equal(EShift.Dark, monster.Shift);
		JobKit.Press(host, "Confirm");
		Assert.Equal(0, World.Player.Inventory.GetItemQuantity(switchStone));
		World.NoExceptions(host);
	}
}
