using System.Collections.Generic;

public class PassiveSplatter : PassiveSkill
{
	public override void OnEnemyDeath(Monster monster, Monster enemy)
	{
		SpecialBuff specialBuff = enemy.BuffManager.GetSpecialBuff(BuffManager.ESpecialBuff.Bleed);
		if (specialBuff != null)
		{
			BleedBuff bleedBuff = (BleedBuff)specialBuff;
			List<Monster> list = new List<Monster>();
			List<Monster> alliedMonsters = CombatController.Instance.GetAlliedMonsters(enemy);
			using (List<Monster>.Enumerator enumerator = alliedMonsters.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Monster current = enumerator.Current;
					if (current != enemy && !current.IsDead())
					{
						list.Add(current);
					}
				}
			}
			if (list.Count > 0)
			{
				int num = 0;
				for (int i = bleedBuff.DamageList.Count - 1; i >= 0; i--)
				{
					if (i % 2 != 1)
					{
						BleedBuff bleedBuff2 = (BleedBuff)list[num].BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Bleed, 1, true);
						bleedBuff2.AddDamage(bleedBuff.DamageList[i]);
						if (list.Count > 1)
						{
							num = ((num != 0) ? 0 : 1);
						}
						bleedBuff.DamageList.RemoveAt(i);
					}
				}
			}
		}
	}
}
