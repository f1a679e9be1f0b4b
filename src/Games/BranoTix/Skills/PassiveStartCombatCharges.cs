/*
 * At combat start, queues upkeep triggers that later add Count Charge stacks, either to the owner
 * or, for an aura, to each ally of TypeRestriction. With TriggerForBackupMonsters, backup allies
 * entering combat also receive one. ChargeUpkeepTrigger holds the amount until its Execute runs.
 */
using System;
using System.Collections.Generic;

public class PassiveStartCombatCharges : PassiveSkill
{
	public int Count;

	public EMonsterType TypeRestriction;

	public bool TriggerForBackupMonsters;

	public override void OnCombatStart(Monster monster, bool isBackup)
	{
		if (base.IsAura)
		{
			// On the aura path the owner gets a trigger only if its own type matches, because the
			// return below skips the self-only line.
			List<Monster> alliedMonsters = GameController.Instance.Combat.GetAlliedMonsters(monster);
			using (List<Monster>.Enumerator enumerator = alliedMonsters.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Monster current = enumerator.Current;
					if (current.IsType(this.TypeRestriction))
					{
						current.AddUpkeepTrigger(new ChargeUpkeepTrigger(this.Count), 0.4f);
					}
				}
				return;
			}
		}
		monster.AddUpkeepTrigger(new ChargeUpkeepTrigger(this.Count), 0.4f);
	}

	public override void OnAllyCombatStart(Monster source, Monster monster, bool isBackup)
	{
		// The source != monster check keeps the owner from receiving a second trigger.
		if (this.TriggerForBackupMonsters && base.IsAura && isBackup && monster.IsType(this.TypeRestriction) && source != monster)
		{
			monster.AddUpkeepTrigger(new ChargeUpkeepTrigger(this.Count), 0.4f);
		}
	}
}

public class ChargeUpkeepTrigger : AbstractUpkeepTrigger
{
	private int amount;

	public ChargeUpkeepTrigger(int amount)
	{
		this.amount = amount;
	}

	public override void Execute()
	{
		this.Monster.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Charge, this.amount, true);
	}
}
