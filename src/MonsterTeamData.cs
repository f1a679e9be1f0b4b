/*
 * Snapshots a monster's team identity, equipped items and skills so a saved team can be rebuilt
 * later. StoreData records the snapshot; SetupMonster finds the live monster by its team id,
 * restores skills and gear and moves it into the active party; OptimizeEquipment then swaps each
 * item for an upgraded or downgraded tier the player still owns. Equipment is pulled back through
 * MonsterTeamManager.GetEquipment, which takes the item away from where it was found, and anything
 * displaced goes to the player's inventory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MonsterTeamData
{
	public int MonsterTeamId;
	public Monster Monster { get; set; }
	public List<Equipment> Equipment = new List<Equipment>();
	public List<int> Actions = new List<int>();
	public List<int> ParentActions = new List<int>();
	public List<PassiveSkillEntry> PassivesEntries = new List<PassiveSkillEntry>();

	/// <summary>
	/// Team id 0 means unassigned, so the shared counter is bumped first and its new value becomes
	/// the id, e.g. a counter of 4 gives the monster id 5 and ids start at 1. Empty equipment slots
	/// are skipped, so Equipment holds only real items in slot order.
	/// </summary>
	public void StoreData(Monster monster)
	{
		if (monster.MonsterTeamId == 0)
		{
			MonsterTeamManager monsterTeamManager = MonsterTeamManager.Instance;
			int monsterTeamCounter = monsterTeamManager.MonsterTeamCounter;
			monsterTeamManager.MonsterTeamCounter = monsterTeamCounter + 1;
			monster.MonsterTeamId = MonsterTeamManager.Instance.MonsterTeamCounter;
		}
		MonsterTeamId = monster.MonsterTeamId;
		foreach (Equipment item in monster.Equipment.Equipment)
		{
			if (item != null)
			{
				Equipment.Add(item);
			}
		}
		monster.SkillManager.StoreSkillData(Actions, ParentActions, PassivesEntries);
	}

	public void SetupMonster()
	{
		Monster = MonsterTeamManager.Instance.GetMonsterByTeamId(MonsterTeamId);
		if (Monster != null)
		{
			if (!Monster.SkillManager.HasAllSkills(Actions, PassivesEntries))
			{
				Monster.SkillManager.ResetSkills();
				Monster.SkillManager.LoadSkillData(Actions, ParentActions, PassivesEntries);
				Monster.SkillManager.UpdateShiftPassive();
			}
			// Weapons fill slots 0 and 1 and the first non-weapon jumps to slot 2, e.g. a stored
			// list of weapon, accessory, accessory lands in slots 0, 2 and 3.
			int slot = 0;
			foreach (Equipment item in Equipment)
			{
				if (item.Type != global::Equipment.EquipmentType.Weapon && slot < 2)
				{
					slot = 2;
				}
				Equipment equipment = MonsterTeamManager.Instance.GetEquipment(item);
				if (equipment != null)
				{
					Equipment equippedItem = Monster.Equipment.Equipment[slot];
					if (equippedItem != null)
					{
						PlayerController.Instance.Inventory.AddItem(equippedItem, 1, 0);
					}
					Monster.Equipment.Equip(equipment, (EquipmentManager.EquipmentSlot)slot);
				}
				slot++;
			}
			// The monster is appended to Active regardless of which list it was found in; LoadTeam
			// relies on this to rebuild the party in the saved order.
			PlayerController.Instance.Monsters.Remove(Monster, false);
			PlayerController.Instance.Monsters.Active.Add(Monster);
		}
	}

	public void OptimizeEquipment()
	{
		if (Monster == null)
		{
			return;
		}
		int slot = 0;
		foreach (Equipment item in Equipment)
		{
			if (item.Type != global::Equipment.EquipmentType.Weapon && slot < 2)
			{
				slot = 2;
			}
			// The upgrade chain is tried first; a lower tier is only sought when that slot no
			// longer holds the stored item itself, so an intact original is kept rather than
			// downgraded.
			Equipment bestEquipment = GetBestEquipment(item);
			if (Monster.Equipment.Equipment[slot] != item && bestEquipment == null)
			{
				bestEquipment = GetWorseEquipment(item);
			}
			if (bestEquipment != null)
			{
				Equipment equipment = Monster.Equipment.Equipment[slot];
				if (equipment != null)
				{
					PlayerController.Instance.Inventory.AddItem(equipment, 1, 0);
				}
				Monster.Equipment.Equip(bestEquipment, (EquipmentManager.EquipmentSlot)slot);
			}
			slot++;
		}
		Monster.Equipment.ValidateEquipment();
	}

	/// <summary>
	/// Recurses to the end of the UpgradesTo chain before looking anything up, so the highest tier
	/// the player owns wins; a found item is taken from its holder as a side effect.
	/// </summary>
	protected Equipment GetBestEquipment(Equipment equipmentPrefab)
	{
		if (equipmentPrefab.UpgradesTo != null)
		{
			Equipment bestEquipment = GetBestEquipment(equipmentPrefab.UpgradesTo.GetComponent<Equipment>());
			if (bestEquipment != null)
			{
				return bestEquipment;
			}
			return MonsterTeamManager.Instance.GetEquipment(equipmentPrefab.UpgradesTo.GetComponent<Equipment>());
		}
		return null;
	}

	/// <summary>
	/// Walks UpgradesFrom nearest tier first, so the closest lower tier the player owns is
	/// returned; null when none is found down the whole chain.
	/// </summary>
	protected Equipment GetWorseEquipment(Equipment equipmentPrefab)
	{
		if (equipmentPrefab.UpgradesFrom != null)
		{
			Equipment equipment = MonsterTeamManager.Instance.GetEquipment(equipmentPrefab.UpgradesFrom.GetComponent<Equipment>());
			if (equipment != null)
			{
				return equipment;
			}
			return GetWorseEquipment(equipmentPrefab.UpgradesFrom.GetComponent<Equipment>());
		}
		return null;
	}
}
