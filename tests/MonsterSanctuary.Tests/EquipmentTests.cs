using Xunit;
using Host;

public class EquipmentTests
{
	static Equipment Weapon(int id, int attack, int magic)
	{
		Equipment weapon = JobKit.Asset<Equipment>(id, e => { e.Name = "Weapon" + id; e.Type = Equipment.EquipmentType.Weapon; e.Attack = attack; e.Magic = magic; });
		World.Player.Inventory.AddItem(weapon);
		return weapon;
	}

	[Fact]
	public void AFilteredWeaponIsSwappedWithTheWornOneAndUnequipReturnsIt()
	{
		GameHost host = World.Boot();
		Weapon(3101, 20, 0);
		Equipment wand = Weapon(3102, 0, 20);
		Monster monster = World.Player.Monsters.Active[0];
		Equipment worn = monster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon);
		int magic = monster.CurrentStats.magic;
		PagedMenuList list = IngameMenuController.Instance.Equipment.PagedInventoryMenu;
		JobKit.Menu(host, 1);            // the first monster's equipment, on the weapon slot

		JobKit.Press(host, "Confirm");   // the inventory's weapons
		Assert.Equal(2, list.Displayables.Count);
		JobKit.Press(host, "Interact");  // filter: Attack, Magic, ...
		JobKit.Press(host, "Down");
		JobKit.Press(host, "Confirm");
		Assert.Equal(new BaseItem[] { wand }, list.Displayables.ConvertAll(d => ((InventoryItem)d).Item));
		JobKit.Press(host, "Confirm");
		Assert.Same(wand, monster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon));
		Assert.True(monster.CurrentStats.magic > magic);
		Assert.Equal(0, World.Player.Inventory.GetItemQuantity(wand));
		Assert.Equal(1, World.Player.Inventory.GetItemQuantity(worn));
		JobKit.Press(host, "Interact");  // unequip
		Assert.Null(monster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon));
		Assert.Equal(1, World.Player.Inventory.GetItemQuantity(wand));
		World.NoExceptions(host);
	}

	[Fact]
	public void ARingGoesIntoAnEmptyAccessorySlotAndComesOffAgain()
	{
		GameHost host = World.Boot();
		Equipment ring = InventoryTests.Held<Equipment>(host, "Test Ring");
		Monster monster = World.Player.Monsters.Active[0];
		JobKit.Menu(host, 1);            // the first monster's equipment, on the weapon slot
		Assert.DoesNotContain("Mana Regeneration", host.ScreenText());   // the filter's entries show only once it opens
		JobKit.Press(host, "Down");      // the first accessory slot, empty
		JobKit.Press(host, "Confirm");   // the inventory's accessories: the ring
		JobKit.Press(host, "Confirm");
		Assert.Same(ring, monster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie1));
		JobKit.Press(host, "Interact");
		Assert.Null(monster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie1));
		Assert.Equal(1, World.Player.Inventory.GetItemQuantity(ring));
		World.NoExceptions(host);
	}
}
