/*
 * Raises a team member's mana regeneration multiplier in proportion to the summed strength of its
 * Barrier and Regeneration buffs, then writes the stats back to CurrentStats.
 */
using UnityEngine;

public class PassiveManaBolster : PassiveBolster
{
    public float ManaRegeneration = 0.1f;

    public override void OnCalculateTeamMonsterStats(Monster monster)
    {
        MonsterStats stats = monster.CurrentStats;
        // Example: ManaRegeneration 0.1 with Barrier strength 2 and Regeneration strength 1
        // multiplies manaRegenerationMulti by 1.3. With neither buff, the factor is 1 and nothing
        // changes.
        stats.manaRegenerationMulti *= 1f + ManaRegeneration * (monster.BuffManager.GetBuffStrength(BuffManager.BuffType.Barrier) + monster.BuffManager.GetBuffStrength(BuffManager.BuffType.Regeneration));
        monster.CurrentStats = stats;
    }
}
