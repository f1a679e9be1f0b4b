/*
 * When the owner itself is revived, or the owner casts the revive, heals the revived monster by
 * HealValue of its max health and adds ChargeCount Charge stacks.
 */
using UnityEngine;

public class PassiveRebornFromAshes : PassiveSkill
{
	public float HealValue = 0.3f;
	public int ChargeCount = 7;

    public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
    {
        return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Charge);
    }

    public override void OnAllyRevive(Monster monster, Monster revivedMonster, ActionRevive reviveAction)
    {
        // Revives of other monsters cast by someone else are ignored. With a null reviveAction,
        // only the owner's own revive passes.
        if (!(monster == revivedMonster) && !(reviveAction != null &&
            reviveAction.Action.Caster == monster))
            return;
        // Example: 0.3 × 500 max health heals 150.
        revivedMonster.Heal(monster, UnityEngine.Mathf.RoundToInt((float)this.HealValue * (float)revivedMonster.MaxHealth));
        revivedMonster.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Charge, this.ChargeCount);
    }
}
