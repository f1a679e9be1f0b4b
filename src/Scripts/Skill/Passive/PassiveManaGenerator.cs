/*
 * Each real (non-preview) damage hit on the monster gives it Mana mana.
 */
using UnityEngine;

public class PassiveManaGenerator : PassiveSkill
{
    public int Mana = 3;

    public override void OnBeingHit(ActionDamage action, Monster target, Monster attacker, ref float damage)
    {
        if (action.IsPreview())
            return;
        target.ModifyMana(this.Mana, true);
    }
}
