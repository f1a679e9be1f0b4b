/*
 * When an ally of TypeRestriction is hit outside a preview, a ReflectChance roll adds one Bleed
 * stack to the attacker and loads it with the hit's damage.
 */
using UnityEngine;

/// <summary>
/// 反噬
/// </summary>
public class PassiveReflectBleed : PassiveSkill
{
	public float ReflectChance = 0.2f;
	public EMonsterType TypeRestriction;

	public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
	{
		return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Bleed);
	}

    public override void OnAllyBeingHit(ActionDamage action, Monster target, Monster attacker, ref float damage)
    {
		if (action.IsPreview())
            return;
        // The type is checked first; the roll passes only when it falls below ReflectChance.
        if (!target.IsType(this.TypeRestriction) || Random.Range(0.0f, 1f) >= ReflectChance)
			return;
		// Example: a 60-damage hit loads 60 into the Bleed, or 30 in a keeper battle. The cast
		// relies on AddSpecialBuff returning a BleedBuff for Bleed.
		float bleedDamage = damage;
		if (CombatController.Instance.CurrentEncounter.IsKeeperBattle)
			bleedDamage *= 0.5f;
        
        ((BleedBuff)attacker.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Bleed, 1)).AddDamage(Mathf.RoundToInt(bleedDamage));
    }
}
