using UnityEngine;

public class EquipmentManager : MonoBehaviour
{
	public enum EquipmentSlot
	{
		Weapon,
		Weapon2,
		Accessorie1,
		Accessorie2,
		Accessorie3,
		Accessorie4
	}

	// Slots this monster can use: the second weapon slot and the fourth accessory slot are extra.
	public int WeaponSlots = 1;
	public int AccessorySlots = 3;

	private Monster monster;

	public Equipment[] Equipment { get; private set; } = new Equipment[6];

	public int MaxEquipmentCount
	{
		get { return Equipment.Length; }
	}

	public int EquipmentCount
	{
		get
		{
			int count = 0;
			foreach (Equipment equipment in Equipment)
			{
				if (equipment != null)
				{
					count++;
				}
			}
			return count;
		}
	}

	private void Awake()
	{
		monster = GetComponent<Monster>();
	}

	public int GetWeaponSlotCount()
	{
		return WeaponSlots;
	}

	public int GetAccessorieSlotCount()
	{
		return AccessorySlots;
	}

	public Equipment GetEquipment(EquipmentSlot slot)
	{
		return Equipment[(int)slot];
	}

	// Returns the equipment that was in the slot; the caller decides where it goes.
	public Equipment Equip(Equipment equipment, EquipmentSlot slot)
	{
		Equipment previous = Equipment[(int)slot];
		Equipment[(int)slot] = equipment;
		monster.CalculateCurrentStats();
		return previous;
	}

	public void Unequip(EquipmentSlot slot)
	{
		Equipment previous = Equip(null, slot);
		if (previous != null)
		{
			PlayerController.Instance.Inventory.AddItem(previous);
		}
	}

	public void UnequipAll()
	{
		for (int i = 0; i < Equipment.Length; i++)
		{
			Unequip((EquipmentSlot)i);
		}
	}

	public bool HasWeaponTypeEquipped(EquipmentSlot slot, Equipment equipment)
	{
		return HasTypeEquipped(slot, equipment, 0, (int)EquipmentSlot.Accessorie1);
	}

	public bool HasAccessoryTypeEquipped(EquipmentSlot slot, Equipment equipment)
	{
		return HasTypeEquipped(slot, equipment, (int)EquipmentSlot.Accessorie1, Equipment.Length);
	}

	private bool HasTypeEquipped(EquipmentSlot slot, Equipment equipment, int from, int to)
	{
		for (int i = from; i < to; i++)
		{
			if (i != (int)slot && Equipment[i] != null && Equipment[i].IsSameEquipmentType(equipment))
			{
				return true;
			}
		}
		return false;
	}

	// Returns to the inventory what sits in a slot the monster doesn't have or what it can't wear (e.g. after shifting).
	public void ValidateEquipment()
	{
		for (int i = 0; i < Equipment.Length; i++)
		{
			if (Equipment[i] != null && (!IsSlotAvailable(i) || !Equipment[i].CanEquip(monster)))
			{
				Unequip((EquipmentSlot)i);
			}
		}
	}

	private bool IsSlotAvailable(int slot)
	{
		int firstAccessory = (int)EquipmentSlot.Accessorie1;
		return slot < firstAccessory ? slot < WeaponSlots : slot - firstAccessory < AccessorySlots;
	}

	public void UpgradeEquipment(Equipment equipment)
	{
		for (int i = 0; i < Equipment.Length; i++)
		{
			if (Equipment[i] == equipment)
			{
				Equip(equipment.UpgradesTo.GetComponent<Equipment>(), (EquipmentSlot)i);
				return;
			}
		}
	}

	public void CalculateMonsterStats()
	{
		foreach (Equipment equipment in Equipment)
		{
			if (equipment != null)
			{
				equipment.CalculateMonsterStats(monster, 1f);
			}
		}
	}

	public void CalculateEnemyStats(Monster enemy)
	{
		foreach (Equipment equipment in Equipment)
		{
			if (equipment != null)
			{
				equipment.CalculateEnemyStats(enemy);
			}
		}
	}

	public int GetBuffStackCountIncrease(BuffManager.BuffType buffType)
	{
		int increase = 0;
		foreach (Equipment equipment in Equipment)
		{
			if (equipment != null)
			{
				increase += equipment.GetBuffStackCountIncrease(buffType);
			}
		}
		return increase;
	}

	public void OnCombatStart()
	{
		foreach (Equipment equipment in Equipment)
		{
			if (equipment != null)
			{
				equipment.OnCombatStart(monster);
			}
		}
	}

	public void TriggerUpkeepEffects()
	{
		foreach (Equipment equipment in Equipment)
		{
			if (equipment != null)
			{
				equipment.OnTurnStart(monster);
			}
		}
	}

	public void OnReceiveBuff()
	{
		foreach (Equipment equipment in Equipment)
		{
			if (equipment != null)
			{
				equipment.OnReceiveBuff(monster);
			}
		}
	}

	public void OnActionBuffStarted(ActionBuff action)
	{
		foreach (Equipment equipment in Equipment)
		{
			if (equipment != null)
			{
				equipment.OnActionBuffStarted(action);
			}
		}
	}

	public void OnActionHealStarted(ActionHeal action)
	{
		foreach (Equipment equipment in Equipment)
		{
			if (equipment != null)
			{
				equipment.OnActionHealStarted(action);
			}
		}
	}

	public void OnActionShieldStarted(ActionShield action)
	{
		foreach (Equipment equipment in Equipment)
		{
			if (equipment != null)
			{
				equipment.OnActionShieldStarted(action);
			}
		}
	}

	public void OnActionDamageStarted(ActionDamage action)
	{
		foreach (Equipment equipment in Equipment)
		{
			if (equipment != null)
			{
				equipment.OnActionDamageStarted(action, 1f);
			}
		}
	}

	public void OnCriticalHit(ActionDamage action)
	{
		foreach (Equipment equipment in Equipment)
		{
			if (equipment != null)
			{
				equipment.OnCriticalHit(action, 1f);
			}
		}
	}

	public void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical)
	{
		foreach (Equipment equipment in Equipment)
		{
			if (equipment != null)
			{
				equipment.OnActionDamageHit(action, target, ref damage, isCritical);
			}
		}
	}

	public void SaveGame(MonsterSaveGameData saveGameData)
	{
		saveGameData.Weapon = Equipment[(int)EquipmentSlot.Weapon];
		saveGameData.Weapon2 = Equipment[(int)EquipmentSlot.Weapon2];
		saveGameData.Accessorie1 = Equipment[(int)EquipmentSlot.Accessorie1];
		saveGameData.Accessorie2 = Equipment[(int)EquipmentSlot.Accessorie2];
		saveGameData.Accessorie3 = Equipment[(int)EquipmentSlot.Accessorie3];
		saveGameData.Accessorie4 = Equipment[(int)EquipmentSlot.Accessorie4];
	}

	public void LoadGame(MonsterSaveGameData saveGameData)
	{
		Equipment[(int)EquipmentSlot.Weapon] = saveGameData.Weapon;
		Equipment[(int)EquipmentSlot.Weapon2] = saveGameData.Weapon2;
		Equipment[(int)EquipmentSlot.Accessorie1] = saveGameData.Accessorie1;
		Equipment[(int)EquipmentSlot.Accessorie2] = saveGameData.Accessorie2;
		Equipment[(int)EquipmentSlot.Accessorie3] = saveGameData.Accessorie3;
		Equipment[(int)EquipmentSlot.Accessorie4] = saveGameData.Accessorie4;
	}
}
