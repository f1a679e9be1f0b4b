/*
 * Serializable named team holding a list of MonsterTeamData entries.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MonsterTeam
{
	public string Name;

	public List<MonsterTeamData> Monsters = new List<MonsterTeamData>();
}
