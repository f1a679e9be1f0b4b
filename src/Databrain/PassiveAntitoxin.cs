/*
 * At upkeep, removes one random debuff from each ally when this is an aura, otherwise from the
 * monster itself.
 */
using UnityEngine;

public class PassiveAntitoxin : PassiveSkill
{
	public override void OnMonsterUpkeep(Monster monster)
	{
		if (IsAura)
		{
			foreach (Monster ally in CombatController.Instance.GetAlliedMonsters(monster))
			{
				ally.BuffManager.RemoveRandomDebuff();
			}
		}
		else
		{
			monster.BuffManager.RemoveRandomDebuff();
		}
	}
}
