/*
 * When an ally of TypeRestriction (Beast by default) lands a damage hit, raises that damage by
 * DamageBonus for each other living ally of the same type that has finished its turn.
 */
using System;
using System.Collections.Generic;

public class PassiveStampede : PassiveSkill
{
	public float DamageBonus = 0.075f;

	public EMonsterType TypeRestriction = EMonsterType.Beast;

	public override void OnAllyActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical, EProcType procType)
	{
		if (!action.Action.Caster.IsType(this.TypeRestriction))
		{
			return;
		}
		int finishedAllyCount = 0;
		List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(action.Action.Caster);
		using (List<Monster>.Enumerator enumerator = alliedMonsters.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Monster current = enumerator.Current;
				if (!(current == action.Action.Caster) && !current.IsDead())
				{
					if (current.IsType(this.TypeRestriction))
					{
						if (current.FinishedTurn)
						{
							finishedAllyCount++;
						}
					}
				}
			}
		}
		// Example: two finished Beasts give damage * (1 + 2 * 0.075), i.e. 1.15 times.
		damage = damage * (1f + (float)finishedAllyCount * this.DamageBonus);
	}
}
