/*
 * When burn damage triggers, the owning monster gains mana scaled by the burn's intensity, unless
 * that monster is dead.
 */
using UnityEngine;

/// <summary>
/// 燃灼聚能
/// </summary>
public class PassiveManaBurn : PassiveSkill
{
    public int Mana = 10;

    public override void OnTriggerBurnDamage(Monster monster, Monster enemy, int damage, float intensity)
    {
        // Example: Mana 10 at intensity 1.5 rounds to 15 mana.
        if (!monster.IsDead())
            monster.ModifyMana(Mathf.RoundToInt((float)Mana * intensity), true);
    }
}
