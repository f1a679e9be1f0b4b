/*
 * At upkeep, queues heals as upkeep triggers, either for every living ally of a matching type or
 * for the owner alone. The queued amount is a MaxHealth share times the owner's heal multiplier,
 * rounded. HealUpkeepTrigger then scales that amount by the recipient's regen multiplier when it
 * runs.
 */
using UnityEngine;

public class PassiveSupply : PassiveSkill
{
    public float HealValue = 0.1f;

    public bool BaseOnOwnHealth = true;

    public ETargetType TargetType;

    public EMonsterType MonsterType;

    public EMonsterType MonsterType2;

    public override void OnMonsterUpkeep(Monster monster)
    {
        if (TargetType == ETargetType.AllAllies)
        {
            foreach (Monster alliedMonster in CombatController.Instance.GetAlliedMonsters(monster))
            {
                // An ally qualifies through MonsterType, or through MonsterType2 when that is not
                // None.
                if (!alliedMonster.IsDead() && (alliedMonster.IsType(MonsterType) || (MonsterType2 != EMonsterType.None && alliedMonster.IsType(MonsterType2))))
                {
                    // With BaseOnOwnHealth, the owner's MaxHealth is the base; otherwise each
                    // ally's own MaxHealth is used. Owner max 1000, HealValue 0.1 and heal
                    // multiplier 1 give 100 before regen.
                    int amount = (BaseOnOwnHealth ? monster.MaxHealth : alliedMonster.MaxHealth);
                    alliedMonster.AddUpkeepTrigger(new HealUpkeepTrigger(Mathf.RoundToInt((float)amount * HealValue * monster.CurrentStats.healMultiplicator), monster), 0.5f);
                }
            }
        }
        else
        {
            // Any other TargetType heals only the owner, and MonsterType2 is not checked in this
            // branch.
            if (monster.IsType(MonsterType))
            {
                monster.AddUpkeepTrigger(new HealUpkeepTrigger(Mathf.RoundToInt((float)monster.MaxHealth * HealValue * monster.CurrentStats.healMultiplicator), monster), 0.5f);
            }
        }
    }
}
public class HealUpkeepTrigger : AbstractUpkeepTrigger
{
    private int amount;
    private Monster caster;

    public HealUpkeepTrigger(int amount, Monster caster)
    {
        this.amount = amount;
        this.caster = caster;
    }

    public override void Execute()
    {
        // Monster is the trigger's inherited recipient. Its regen multiplier is read when the
        // trigger executes, not when the trigger is queued.
        Monster.Heal(caster, Mathf.RoundToInt((float)amount * Monster.CurrentStats.regenMultiplicator), true, false, false);
    }
}
