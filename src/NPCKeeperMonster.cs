/*
 * Configures a keeper's monster for an encounter from inspector lists: level, equipment, learned
 * skills, recent meals and an optional shift.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NPCKeeperMonster : MonoBehaviour
{
	public GameObject MonsterPrefab;
	public List<GameObject> Equipment;
	public List<GameObject> Skills;
	public List<GameObject> Foods;
	public EShift Shift;
	public bool ForceShifted;
	public int Level = 10;

	public bool MarkedForDestruction { get; set; }

	public void SetupMonster(Monster monster, MonsterEncounter encounter)
	{
		monster.IsKeeperMonster = true;
		monster.Level = (encounter.VariableLevel ? PlayerController.Instance.Minimap.CurrentEntry.EncounterLevel : Level);
		monster.SkillManager.Actions.Clear();
		// Weapons fill slots 0, 1 and onward and other items fill 2 and onward, each counter
		// tracking its own next slot.
		int weaponCount = 0;
		int accessoryCount = 0;
		for (int i = 0; i < Equipment.Count; i++)
		{
			if (Equipment[i].GetComponent<Equipment>().Type == global::Equipment.EquipmentType.Weapon)
			{
				monster.Equipment.Equip(Equipment[i].GetComponent<Equipment>(), (EquipmentManager.EquipmentSlot)weaponCount);
				weaponCount++;
			}
			else
			{
				monster.Equipment.Equip(Equipment[i].GetComponent<Equipment>(), (EquipmentManager.EquipmentSlot)(accessoryCount + 2));
				accessoryCount++;
			}
		}
		int skillCount = 0;
		foreach (GameObject skill in Skills)
		{
			monster.SkillManager.LearnSkill(skill);
			skillCount++;
			// Offline, skills stop once the count exceeds the level, so Level + 1 are learned,
			// e.g. level 3 learns four; online battles learn all.
			if (!encounter.IsOnlineBattle && skillCount > monster.Level)
			{
				break;
			}
		}
		foreach (GameObject food in Foods)
		{
			monster.RecentMeals.Add(food.GetComponent<Food>());
		}
		if (encounter.IsOnlineBattle || ProgressManager.Instance.GetBool("SanctuaryShifted") || ForceShifted)
		{
			monster.SetShift(Shift);
		}
	}
}
