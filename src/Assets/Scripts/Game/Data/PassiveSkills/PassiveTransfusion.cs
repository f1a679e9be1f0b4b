/*
 * Each time the owner regenerates mana, it heals itself by mana × HealValue × its heal multiplier,
 * rounded. For example, 4 mana at multiplier 1 heals 10.
 */
using UnityEngine;

public class PassiveTransfusion : PassiveSkill
{
    public float HealValue = 2.5f;

    public override void OnManaRegenerated(Monster monster, int manaAmount)
    {
        monster.Heal(monster, Mathf.RoundToInt((float)manaAmount * HealValue * monster.CurrentStats.healMultiplicator), true, false, false);
    }
}
