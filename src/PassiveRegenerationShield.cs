/*
 * Shields an ally on regeneration for MaxHealth × ShieldAmount × intensity, rounded, e.g. 200 ×
 * 0.075 = 15.
 */
using UnityEngine;

public class PassiveRegenerationShield : PassiveSkill
{
	public float ShieldAmount = 0.075f;

	public override void OnAllyRegenerationTrigger(Monster monster, float intensity)
	{
		monster.AddShield(monster, Mathf.RoundToInt((float)monster.MaxHealth * ShieldAmount * intensity), true);
	}
}
