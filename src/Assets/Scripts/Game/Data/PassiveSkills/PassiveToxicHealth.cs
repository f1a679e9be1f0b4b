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
        float num = 0f;
        foreach (Monster oppositeMonster in CombatController.Instance.GetOppositeMonsters(monster))
        {
            if (!oppositeMonster.IsDead())
            {
                num += (float)oppositeMonster.BuffManager.GetDebuffStrength(BuffManager.DebuffType.Poison);
            }
        }
        if (num > 0f)
        {
            monster.AddUpkeepTrigger(new ToxicHealthUpkeepTrigger(Mathf.RoundToInt((float)monster.MaxHealth * HealValue * num * monster.CurrentStats.healMultiplicator)), 0.5f);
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
