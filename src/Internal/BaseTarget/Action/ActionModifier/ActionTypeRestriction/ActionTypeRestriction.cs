/*
 * Allows a monster as target when any of its types is in Types; an empty list matches none.
 */
using UnityEngine;
using System.Collections.Generic;
public class ActionTypeRestriction : ActionModifier
{
	public List<EMonsterType> Types;

	public bool CanTargetMonster (Monster monster)
	{
		foreach (EMonsterType type in monster.MonsterTypes)
		{
			if (Types.Contains(type))
			{
				return true;
			}
		}
		return false;
	}
}
