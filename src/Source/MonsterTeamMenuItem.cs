/*
 * Shows one team row: its name and six portraits, where portraits whose team member cannot be
 * found by team id are hidden. A null team, used for the New Team row, hides all six portraits.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterTeamMenuItem : MonoBehaviour
{
	public tk2dTextMesh Name;
	public List<MonsterPortrait> Portraits;

	public MonsterTeam Team { get; protected set; }

	public void SetTeam(MonsterTeam team)
	{
		if(team != null)
		{
			Name.text = team.Name;
			
			for (int i = 0; i < 6; i++)
			{
				Monster monster = PlayerController.Instance.MonsterTeams.GetMonsterByTeamId(team.Monsters[i].MonsterTeamId);
				
				if (monster != null)
				{
					Portraits[i].gameObject.SetActive(true);
					Portraits[i].SetMonster(monster);
					Portraits[i].SetSelected(true);
				}
				else
				{
					Portraits[i].gameObject.SetActive(false);
				}
			}
		}
		else
		{
			for(int i = 0; i < 6; i++)
			{
				Portraits[i].gameObject.SetActive(false);
			}
		}
	}
}
