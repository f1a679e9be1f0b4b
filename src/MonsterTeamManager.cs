/*
 * Keeps the player's saved monster teams and the counter that hands out team ids, reached through
 * PlayerController rather than a static field. SaveTeam snapshots the first six active monsters
 * into MonsterTeamData, and LoadTeam rebuilds the party from a snapshot, with equipment and
 * monsters drawn from the inventory, inactive monsters and farm monsters. Teams and the counter
 * persist through SaveGame and LoadGame.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterTeamManager : MonoBehaviour
{
	public int MonsterTeamCounter { get; set; }

	public List<MonsterTeam> MonsterTeams { get; protected set; }

	public static MonsterTeamManager Instance
	{
		get
		{
			return PlayerController.Instance.MonsterTeams;
		}
	}

	private void Awake()
	{
		MonsterTeams = new List<MonsterTeam>();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Searches active, then inactive, then farm monsters and returns the first with a matching id,
	/// or null when the monster no longer exists.
	/// </summary>
	public Monster GetMonsterByTeamId(int id)
	{
		foreach (Monster activeMonster in PlayerController.Instance.Monsters.Active)
		{
			if (activeMonster.MonsterTeamId == id)
			{
				return activeMonster;
			}
		}
		foreach (Monster inactiveMonster in PlayerController.Instance.Monsters.Inactive)
		{
			if (inactiveMonster.MonsterTeamId == id)
			{
				return inactiveMonster;
			}
		}
		foreach (Monster farmMonster in PlayerController.Instance.Monsters.FarmMonsters)
		{
			if (farmMonster.MonsterTeamId == id)
			{
				return farmMonster;
			}
		}
		return null;
	}

	/// <summary>
	/// Expects at least six active monsters. A slot of zero or more overwrites that existing entry;
	/// any negative slot appends a new team.
	/// </summary>
	public void SaveTeam(int slot, string name)
	{
		MonsterTeam monsterTeam = new MonsterTeam();
		monsterTeam.Name = name;
		for (int i = 0; i < 6; i++)
		{
			MonsterTeamData monsterTeamData = new MonsterTeamData();
			monsterTeamData.StoreData(PlayerController.Instance.Monsters.Active[i]);
			monsterTeam.Monsters.Add(monsterTeamData);
		}
		if (slot >= 0)
		{
			MonsterTeams[slot] = monsterTeam;
		}
		else
		{
			MonsterTeams.Add(monsterTeam);
		}
	}

	public void LoadTeam(int slot)
	{
		MonsterTeam monsterTeam = MonsterTeams[slot];
		// The old party goes to the front of Inactive, so after the saved members are set up, the
		// top-up loop below refills missing places with the previous party first.
		PlayerController.Instance.Monsters.Inactive.InsertRange(0, PlayerController.Instance.Monsters.Active);
		PlayerController.Instance.Monsters.Active.Clear();
		foreach (MonsterTeamData teamData in monsterTeam.Monsters)
		{
			teamData.SetupMonster();
		}
		// Optimising waits until every member is active, because GetEquipment never searches
		// Active and so cannot strip an upgrade from a team member already placed.
		foreach (MonsterTeamData teamData in monsterTeam.Monsters)
		{
			teamData.OptimizeEquipment();
		}
		// Fills the party back to six from the front of Inactive, e.g. if two saved monsters were
		// found, four are taken.
		for (int i = PlayerController.Instance.Monsters.Active.Count; i < 6; i++)
		{
			PlayerController.Instance.Monsters.Active.Add(PlayerController.Instance.Monsters.Inactive[0]);
			PlayerController.Instance.Monsters.Inactive.RemoveAt(0);
		}
	}

	public void DeleteTeam(int slot)
	{
		MonsterTeams.RemoveAt(slot);
	}

	public void Clear()
	{
		MonsterTeams.Clear();
		MonsterTeamCounter = 0;
	}

	/// <summary>
	/// Matches by reference and returns the same object passed in, after removing one copy from the
	/// inventory or unequipping it from an inactive or farm monster; active monsters are never
	/// searched.
	/// </summary>
	public Equipment GetEquipment(Equipment equipmentPrefab)
	{
		foreach (InventoryItem equipment in PlayerController.Instance.Inventory.Equipment)
		{
			if (equipment.Equipment == equipmentPrefab)
			{
				PlayerController.Instance.Inventory.RemoveItem(equipmentPrefab, 1, 0);
				return equipmentPrefab;
			}
		}
		foreach (Monster inactiveMonster in PlayerController.Instance.Monsters.Inactive)
		{
			for (int i = 0; i < inactiveMonster.Equipment.MaxEquipmentCount; i++)
			{
				if (inactiveMonster.Equipment.Equipment[i] == equipmentPrefab)
				{
					inactiveMonster.Equipment.Equip(null, (EquipmentManager.EquipmentSlot)i);
					return equipmentPrefab;
				}
			}
		}
		foreach (Monster farmMonster in PlayerController.Instance.Monsters.FarmMonsters)
		{
			for (int j = 0; j < farmMonster.Equipment.MaxEquipmentCount; j++)
			{
				if (farmMonster.Equipment.Equipment[j] == equipmentPrefab)
				{
					farmMonster.Equipment.Equip(null, (EquipmentManager.EquipmentSlot)j);
					return equipmentPrefab;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Refreshes the stored skills of every saved entry for this monster, but only when the monster
	/// still knows all skills already recorded there.
	/// </summary>
	public void OnMonsterLearnedSkill(Monster monster)
	{
		foreach (MonsterTeam monsterTeam in MonsterTeams)
		{
			foreach (MonsterTeamData teamData in monsterTeam.Monsters)
			{
				if (teamData.MonsterTeamId == monster.MonsterTeamId && monster.SkillManager.HasAllSkills(teamData.Actions, teamData.PassivesEntries))
				{
					monster.SkillManager.StoreSkillData(teamData.Actions, teamData.ParentActions, teamData.PassivesEntries);
				}
			}
		}
	}

	public void SaveGame(SaveGameData saveGameData)
	{
		saveGameData.MonsterTeamCounter = MonsterTeamCounter;
		saveGameData.MonsterTeams.AddRange(MonsterTeams);
	}

	/// <summary>
	/// A missing team list in the save leaves the manager with no teams rather than keeping the old
	/// ones.
	/// </summary>
	public void LoadGame(SaveGameData saveGameData)
	{
		MonsterTeams.Clear();
		if (saveGameData.MonsterTeams != null)
		{
			MonsterTeams.AddRange(saveGameData.MonsterTeams);
		}
		MonsterTeamCounter = saveGameData.MonsterTeamCounter;
	}
}
