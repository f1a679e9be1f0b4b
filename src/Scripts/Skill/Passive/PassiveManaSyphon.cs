using UnityEngine;

public class PassiveManaSyphon : PassiveSkill
{
	public int Mana = 5;

    public override void OnTriggerPoisonDamage(Monster monster, Monster enemy, int damage, float intensity)
    {
		foreach (Monster monster1 in CombatController.Instance.GetAlliedMonsters(monster))
		{
			if (!monster1.IsDead())
				monster1.ModifyMana(Mathf.CeilToInt((float)this.Mana * intensity), true);
		}
    }
}
