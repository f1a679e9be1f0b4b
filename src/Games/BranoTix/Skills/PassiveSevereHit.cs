/*
 * Marks heavy hits: after a damage hit, if the damage exceeds a fraction of the target's max
 * health, the target gets the configured debuff and one stack of the configured special buff. In a
 * champion encounter, a champion target uses the lower ChampionTreshold. The overlay getters
 * expose the same debuff and special buff.
 */
using System;
using System.Collections.Generic;

public class PassiveSevereHit : PassiveSkill
{
	public float DamageTreshold = 0.33f;

	public float ChampionTreshold = 0.1f;

	public BuffManager.DebuffType Debuff;

	public BuffManager.ESpecialBuff SpecialBuff;

	protected List<BuffManager.DebuffType> overlayDebuffs = new List<BuffManager.DebuffType>();

	public override List<BuffManager.DebuffType> GetOverlayDebuffs()
	{
		if (this.overlayDebuffs.Count == 0)
		{
			this.overlayDebuffs.Add(this.Debuff);
		}
		return this.overlayDebuffs;
	}

	public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
	{
		return BuffManager.CreateSpecialBuff(this.SpecialBuff);
	}

	public override void OnActionDamagePostHit(ActionDamage action, Monster target, float damage, bool isCritical)
	{
		// Example: 400 damage against 1000 max health gives 0.4 > 0.33 and triggers; 150 damage on
		// a champion (0.15) triggers only through the 0.1 champion threshold.
		float damageRatio = damage / (float)target.MaxHealth;
		if (damageRatio > this.DamageTreshold || (CombatController.Instance.CurrentEncounter.IsChampion && target.IsChampion && damageRatio > this.ChampionTreshold))
		{
			target.BuffManager.AddDebuff(action.Action.Caster, this.Debuff, action.Action, false);
			target.BuffManager.AddSpecialBuff(this.SpecialBuff, 1, true);
		}
	}
}
