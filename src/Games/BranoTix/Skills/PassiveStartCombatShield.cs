/*
 * At combat start, queues ShieldUpkeepTrigger objects that later shield the owner or, for an aura,
 * each ally of TypeRestriction; with TriggerForBackupMonsters, backup allies entering combat are
 * covered too. GetShieldAmount computes the amount when the trigger is queued, not when it
 * executes, from one or two stats of either the owner or the recipient.
 */
using System.Collections.Generic;
using UnityEngine;

public class PassiveStartCombatShield : PassiveSkill
{
	public EStat Stat;

	public bool DualStat;

	public EStat SecondaryStat;

	public float Percent = 1f;

	public EMonsterType TypeRestriction;

	public bool TriggerForBackupMonsters;

	public bool BasedOnCastersStat;

	public override void OnCombatStart(Monster monster, bool isBackup)
	{
		if (base.IsAura)
		{
			List<Monster> alliedMonsters = GameController.Instance.Combat.GetAlliedMonsters(monster);
			using (List<Monster>.Enumerator enumerator = alliedMonsters.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Monster current = enumerator.Current;
					if (current.IsType(this.TypeRestriction))
					{
						// The amount is fixed here from current stats; later stat changes do not
						// affect it.
						int shieldAmount = this.GetShieldAmount(monster, current);
						current.AddUpkeepTrigger(new ShieldUpkeepTrigger(monster, shieldAmount), 0.5f);
					}
				}
				return;
			}
		}
		int selfShieldAmount = this.GetShieldAmount(monster, monster);
		monster.AddUpkeepTrigger(new ShieldUpkeepTrigger(monster, selfShieldAmount), 0.5f);
	}

	private int GetShieldAmount(Monster source, Monster target)
	{
		// BasedOnCastersStat decides whose stats are read: the owner's or the recipient's.
		Monster monster = this.BasedOnCastersStat ? source : target;
		// Each stat is rounded separately, e.g. two stats of 11 with Percent 0.4 give 4 + 4 = 8,
		// not the 9 from rounding 8.8.
		int shieldAmount = Mathf.RoundToInt((float)monster.GetStat(this.Stat) * this.Percent);
		if (this.DualStat)
		{
			shieldAmount += Mathf.RoundToInt((float)monster.GetStat(this.SecondaryStat) * this.Percent);
		}
		return shieldAmount;
	}

	public override void OnAllyCombatStart(Monster source, Monster monster, bool isBackup)
	{
		if (this.TriggerForBackupMonsters && base.IsAura && isBackup && monster.IsType(this.TypeRestriction))
		{
			monster.AddUpkeepTrigger(new ShieldUpkeepTrigger(monster, this.GetShieldAmount(source, monster)), 0.5f);
		}
	}
}

public class ShieldUpkeepTrigger : AbstractUpkeepTrigger
{
	/// <summary>
	/// Passed to AddShield as the shield's source.
	/// </summary>
	private Monster initiator;

	private int amount;

	public ShieldUpkeepTrigger(Monster initiator, int amount)
	{
		this.initiator = initiator;
		this.amount = amount;
	}

	public override void Execute()
	{
		this.Monster.AddShield(this.initiator, this.amount, true);
	}
}
