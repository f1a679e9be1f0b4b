/*
 * At upkeep, a living owner queues a self-heal proportional to the total Poison strength across
 * all living enemies. ToxicHealthUpkeepTrigger heals by the fixed queued amount and applies no
 * regen multiplier.
 */
using UnityEngine;

public class PassiveToxicHealth : PassiveSkill
{
    public float HealValue = 0.15f;

    public override void OnMonsterUpkeep(Monster monster)
    {
        if (monster.IsDead())
        {
            return;
        }
        float totalPoison = 0f;
        foreach (Monster oppositeMonster in CombatController.Instance.GetOppositeMonsters(monster))
        {
            if (!oppositeMonster.IsDead())
            {
                totalPoison += (float)oppositeMonster.BuffManager.GetDebuffStrength(BuffManager.DebuffType.Poison);
            }
        }
        if (totalPoison > 0f)
        {
            // MaxHealth 800, HealValue 0.15, total poison 2 and heal multiplier 1 give 240. With
            // no poison, nothing is queued.
            monster.AddUpkeepTrigger(new ToxicHealthUpkeepTrigger(Mathf.RoundToInt((float)monster.MaxHealth * HealValue * totalPoison * monster.CurrentStats.healMultiplicator)), 0.5f);
        }
    }
}
public class ToxicHealthUpkeepTrigger : AbstractUpkeepTrigger
{
    private int amount;

    public ToxicHealthUpkeepTrigger(int amount)
    {
        this.amount = amount;
    }

    public override void Execute()
    {
        Monster.Heal(Monster, amount, true, false, false);
    }
}
