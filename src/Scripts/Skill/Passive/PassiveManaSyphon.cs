/*
 * When poison damage triggers, every living ally gains Mana scaled by intensity, rounded up.
 * Example: 5 at intensity 0.5 gives 3.
 */
using UnityEngine;

public class PassiveManaSyphon : PassiveSkill
{
	public int Mana = 5;

    public override void OnTriggerPoisonDamage(Monster monster, Monster enemy, int damage, float intensity)
    {
		foreach (Monster ally in CombatController.Instance.GetAlliedMonsters(monster))
		{
			if (!ally.IsDead())
				ally.ModifyMana(Mathf.CeilToInt((float)this.Mana * intensity), true);
		}
    }
}
