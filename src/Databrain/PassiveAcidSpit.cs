/*
 * When an ally's damaging action hits, may burn or poison the target if the caster matches
 * TypeRestriction.
 */
using UnityEngine;

public class PassiveAcidSpit : PassiveSkill
{
	public float Chance = 0.05f;

	public EMonsterType TypeRestriction = EMonsterType.None;

	public override void OnAllyActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical, EProcType procType)
	{
		// Previews and casters of other types never roll.
		if (IsPreview(action.Action) || !action.Action.Caster.IsType(TypeRestriction))
			return;

		// The chance is scaled by the target's DebuffProbability, so 0.05 with a value of 2 gives
		// 10%.
		if (Random.Range(0f, 1f) < Chance * target.CurrentStats.DebuffProbability)
		{
			// If poison can't be applied, burn is the fallback; if neither can, the roll is spent
			// with no effect.
			if (target.BuffManager.CanApplyDebuff(BuffManager.DebuffType.Poison, action.Action.Caster))
			{
				// 50% chance to apply burn or poison if target has no burn currently
				if (target.BuffManager.CanApplyDebuff(BuffManager.DebuffType.Burn, action.Action.Caster) && Random.Range(0f, 1f) < 0.5f)
				{
					target.BuffManager.AddDebuff(action.Action.Caster, BuffManager.DebuffType.Burn, action.Action);
				}
				else
				{
					target.BuffManager.AddDebuff(action.Action.Caster, BuffManager.DebuffType.Poison, action.Action);
				}
			}
			else if (target.BuffManager.CanApplyDebuff(BuffManager.DebuffType.Burn, action.Action.Caster))
			{
				target.BuffManager.AddDebuff(action.Action.Caster, BuffManager.DebuffType.Burn, action.Action);
			}
		}
	}
}
