/*
 * When a damaging action starts outside previews, heals the living ally with the lowest health
 * fraction by the caster's magic, scaled by MagicScaling and the heal multiplier.
 */
using UnityEngine;

public class PassiveAutoHeal : PassiveSkill
{
	public GameObject HealEffect;
	public float MagicScaling = 1;

	public override void OnActionDamageStarted(ActionDamage action)
	{
		if (IsPreview(action.Action))
			return;

		Monster caster = action.Action.Caster;

		Monster target = null;
		// Starting above 1.0 lets an ally at full health still be chosen.
		float minHealthPercent = 1.1f;
		foreach (Monster m in CombatController.Instance.GetAlliedMonsters(caster))
		{
			float healthPercent = m.CurrentHealth / (float)m.MaxHealth;
			if (!m.IsDead() && healthPercent < minHealthPercent)
			{
				target = m;
				minHealthPercent = healthPercent;
			}
		}

		if (target != null)
		{
			target.Heal(caster, Mathf.RoundToInt(caster.CurrentStats.magic * MagicScaling * caster.CurrentStats.GetHealMultiplicator(caster)), true, false);
		}
	}
}
