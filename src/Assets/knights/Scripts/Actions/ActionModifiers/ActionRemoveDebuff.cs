/*
 * Removes random debuffs from the caster or from each living target, Count times per monster,
 * through queued RemoveDebuffQueueItems that call back into RemoveDebuff. When the action has
 * neither a heal nor a damage modifier, this one sets the combo type and counts combo hits.
 */
using UnityEngine;

public class ActionRemoveDebuff : ActionModifier
{
    public int Count = 0;
    public float Delay = 0.0f;

    void Start()
    {
        if (Action.TargetType == ETargetType.Self)
        {
            AddToQueue(Action.Caster, Delay);
        }
        else
        {
            // Living targets start 0.1 s apart after Delay.
            AddQueueEntryPerTarget(AddToQueue, Delay, 0.1f);
        }
        if (GetComponent<ActionHeal>() == null && GetComponent<ActionDamage>() == null)
        {
            CombatController.Instance.ComboMeter.ComboType = ComboMessage.ComboType.RemoveDebuff;
        }
    }

    /// <summary>
    /// Removals on one monster come 0.3 s apart: Delay 0.5, Count 2 and two targets give 0.5 and
    /// 0.8 for the first, 0.6 and 0.9 for the second.
    /// </summary>
    void AddToQueue(Monster monster, float timer)
    {
        for (int i = 0; i < Count; i++)
        {
            RemoveDebuffQueueItem item = new RemoveDebuffQueueItem();
            item.target = monster;
            action.AddToActionQueue(item, timer + i * 0.3f);
        }
    }

    void RemoveDebuff(Monster monster)
    {
        monster.BuffManager.RemoveRandomDebuff();
        // With a heal present the hit is left out here; HealMonster registers hits for keeper
        // monsters.
        if (GetComponent<ActionHeal>() == null && monster.IsKeeperMonster)
        {
            CombatController.Instance.ComboMeter.TriggerHit();
        }
    }

    public string GetTooltip(BaseAction action)
    {
        string result = string.Empty;
        // A newline separates this line from heal or damage text above it.
        if (GetComponent<ActionHeal>() != null || GetComponent<ActionDamage>() != null)
        {
            result += Utils.GetTooltipNewLine();
        }
        if (Action.TargetType == ETargetType.AllAllies)
        {
            if (Count == 1)
            {
                result += string.Format(Utils.LOCA("Removes {0} Debuff from all allies", ELoca.UI), GameDefines.FormatTextAsInfo(Count.ToString(), false));
            }
            else
            {
                result += string.Format(Utils.LOCA("Removes {0} Debuffs from all allies", ELoca.UI), GameDefines.FormatTextAsInfo(Count.ToString(), false));
            }
        }
        else if (Action.TargetType == ETargetType.Self)
        {
            if (Count == 1)
            {
                result += string.Format(Utils.LOCA("Removes {0} Debuff from Caster", ELoca.UI), GameDefines.FormatTextAsInfo(Count.ToString(), false));
            }
            else
            {
                result += string.Format(Utils.LOCA("Removes {0} Debuffs from Caster", ELoca.UI), GameDefines.FormatTextAsInfo(Count.ToString(), false));
            }
        }
        else
        {
            if (Count == 1)
            {
                result += string.Format(Utils.LOCA("Removes {0} Debuff", ELoca.UI), GameDefines.FormatTextAsInfo(Count.ToString(), false));
            }
            else
            {
                result += string.Format(Utils.LOCA("Removes {0} Debuffs", ELoca.UI), GameDefines.FormatTextAsInfo(Count.ToString(), false));
            }
        }

        return result;
    }

    /// <summary>
    /// Execute calls RemoveDebuff on the first ActionRemoveDebuff found on the action's object.
    /// </summary>
    protected class RemoveDebuffQueueItem : ActionQueueItem
    {
        public Monster target;

        public override void Execute(BaseAction action)
        {
            action.GetComponent<ActionRemoveDebuff>().RemoveDebuff(target);
        }
    }
}
