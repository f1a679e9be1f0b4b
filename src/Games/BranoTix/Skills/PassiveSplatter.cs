/*
 * When an enemy dies while carrying Bleed, moves every other entry of its bleed damage list,
 * starting from the last, onto its living allies as new bleed damage.
 */
using System.Collections.Generic;

public class PassiveSplatter : PassiveSkill
{
	public override void OnEnemyDeath(Monster monster, Monster enemy)
	{
		SpecialBuff specialBuff = enemy.BuffManager.GetSpecialBuff(BuffManager.ESpecialBuff.Bleed);
		if (specialBuff != null)
		{
			BleedBuff bleedBuff = (BleedBuff)specialBuff;
			List<Monster> livingAllies = new List<Monster>();
			List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(enemy);
			using (List<Monster>.Enumerator enumerator = alliedMonsters.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Monster current = enumerator.Current;
					if (current != enemy && !current.IsDead())
					{
						livingAllies.Add(current);
					}
				}
			}
			if (livingAllies.Count > 0)
			{
				int targetIndex = 0;
				// Walking backward keeps RemoveAt from shifting entries not yet visited; only even
				// indices move, e.g. a list of 5 sends entries 4, 2 and 0.
				for (int i = bleedBuff.DamageList.Count - 1; i >= 0; i--)
				{
					if (i % 2 != 1)
					{
						BleedBuff targetBleedBuff = (BleedBuff)livingAllies[targetIndex].BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Bleed, 1, true);
						targetBleedBuff.AddDamage(bleedBuff.DamageList[i]);
						if (livingAllies.Count > 1)
						{
							// Targets alternate between the first two living allies only; with a
							// single ally, every moved entry goes to it.
							targetIndex = ((targetIndex != 0) ? 0 : 1);
						}
						bleedBuff.DamageList.RemoveAt(i);
					}
				}
			}
		}
	}
}
