/*
 * Bleed keeps one damage value per stack and, at upkeep, hits the monster for the sum of those
 * values. TriggerUpkeepEffects queues two steps on the monster: a proc effect first, then the
 * damage step. The damage step scales the sum by the bleed multiplier of every living opponent and
 * tells each of them how much was dealt. Unless one of them has PassiveBleedOut, it then removes
 * half the stacks (rounded up) along with the oldest damage entries. DamageList stays aligned with
 * Stacks only if AddDamage is called once per added stack.
 */
using System.Collections.Generic;
using UnityEngine;

public class BleedBuff : SpecialBuff
{
    Monster monster = null;
    List<float> damageList = new List<float>();

    public override string Icon {
        get { return "bleed"; }
    }

    public override string Name {
        get { return Utils.LOCA("Bleed", ELoca.Buffs); }
    }

    public override string Description {
        get { return Utils.LOCA("Deals damage at the start of the turn (based on the applying attack), then half of the bleeding stacks are removed (rounded up)", ELoca.BuffDescription); }
    }

    public override bool EndsOnTurnEnd {
        get { return false; }
    }

    public override bool IsNegative {
        get { return true; }
    }

    public List<float> DamageList {
        get { return damageList; }
    }

    public override void TriggerUpkeepEffects(Monster monster)
    {
        monster.AddUpkeepTrigger(TriggerBleed, 0.2f);
        monster.AddUpkeepTrigger(TriggerBleedDamage, 0.5f);
    }

    public void TriggerBleed(Monster monster)
    {
        this.monster = monster;
        AnimElement.PlayAnimElement(Prefabs.Instance.BleedProcEffect, monster.GetCenterPosition());
    }

    public void TriggerBleedDamage(Monster monster)
    {
        float totalDmg = 0;
        foreach (float AtOT in damageList)
        {
            totalDmg += AtOT;
        }
        float bleedMulti = 1;
        foreach (Monster enemy in CombatController.Instance.GetOppositeMonsters(monster))
        {
            if (!enemy.IsDead())
            {
                bleedMulti *= enemy.SkillManager.GetEnemyBleedMultiplier();
            }
        }

        bool triggerBleedOut = false;

        // Example: entries 10 and 6 with one living opponent whose multiplier is 1.5 give
        // RoundToInt(16 * 1.5) = 24 damage.
        int damage = Mathf.RoundToInt(totalDmg * bleedMulti);
        monster.Hit(damage, false);
        foreach (Monster enemy in CombatController.Instance.GetOppositeMonsters(monster))
        {
            if (!enemy.IsDead())
            {
                enemy.SkillManager.OnEnemyBleed(monster, damage);

                // If any living opponent has PassiveBleedOut, every stack and damage entry is kept
                // this upkeep.
                triggerBleedOut |= enemy.SkillManager.HasPassiveSkill(typeof(PassiveBleedOut));
            }
        }

        if (!triggerBleedOut)
        {
            // Reduce Stacks
            int ReductedStacks = Mathf.CeilToInt(Stacks / 2.0f);
            Stacks -= ReductedStacks;
            for (int i = 0; i < ReductedStacks; i++)
            {
                damageList.RemoveAt(0);
            }

            // At zero stacks the buff is removed entirely; otherwise the change event is raised so
            // listeners see the new count.
            if (Stacks == 0)
            {
                monster.BuffManager.RemoveSpecialBuff(BuffManager.ESpecialBuff.Bleed, 0, false);
            }
            else
            {
                monster.BuffManager.OnSpecialBuffsChanged.Invoke();
            }
        }

        // Death is checked only after the hit and the stack bookkeeping, so stack removal happens
        // before a killing bleed is resolved.
        monster.CheckDeath();
    }

    public void AddDamage(float damage)
    {
        damageList.Add(damage);
    }
}
