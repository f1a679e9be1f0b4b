/*
 * Converts the caster's stored shield into extra damage on the first damage item of its action,
 * scaled by Multiplicator. In a real cast the shield is spent and stats are recalculated. In a
 * preview the shield stays, and the shown damage is scaled down once for each
 * PassiveProtectedOffense among living allies. Example: two such passives give about 0.826 times
 * the boosted value.
 */
using UnityEngine;

public class ActionShieldBurst : ActionModifier
{
	public float Multiplicator = 1f;

	public override void OnActionDamageStarted (ActionDamage actionDamage)
	{
		ActionDamage.DamageQueueItem item = actionDamage.GetFirstDamageQueueItem();
		float multi = Multiplicator;
		item.baseDamage += actionDamage.Action.Caster.Shield * multi;
		int protectedOffense = 0;
		foreach (Monster monster in CombatController.Instance.GetAlliedMonsters(actionDamage.Action.Caster))
		{
			if (!monster.IsDead())
			{
				protectedOffense += monster.SkillManager.GetPassiveSkillCount(typeof(PassiveProtectedOffense));
			}
		}
		if (!IsPreview())
		{
			actionDamage.Action.Caster.Shield = 0;
			actionDamage.Action.Caster.CalculateCurrentStats ();
		}
		else
		{
			item.baseDamage *= Mathf.Pow(0.9090909f, protectedOffense);
		}
	}

}
