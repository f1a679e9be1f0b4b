/*
 * Queues Count random buff removals on each living target.
 */
using UnityEngine;

public class ActionRemoveBuff : ActionModifier
{
    public int Count = 0;
    public float Delay = 0.0f;

    void Start()
    {
        for (int i = 0; i < Count; i++)
        {
            // Pass i spaces targets by 0.1 + 0.2i from the same Delay: with Count 2 and three
            // targets the first loses both at Delay, the others at +0.1/+0.3 and +0.2/+0.6.
            AddQueueEntryPerTarget(AddToQueue, Delay, 0.1f + i * 0.2f);
        }
    }

    void AddToQueue(Monster monster, float timer)
    {
        Action.AddToActionQueue(new DelegateQueueItem.TriggerQueueItem(RemoveBuff), monster, timer);
    }

    void RemoveBuff(BaseAction action, Monster target)
    {
        // Passes the sibling ActionDamage, or null when the action has none.
        target.BuffManager.RemoveRandomBuff(action.GetComponent<ActionDamage>());
    }

    public string GetTooltip(BaseAction action)
    {
        string result = Utils.GetTooltipNewLine();
        // The wording reads this component's own action, not the action parameter.
        if (Action.TargetType == ETargetType.Self)
        {
            if (Count == 1)
            {
                result += string.Format(Utils.LOCA("Removes {0} Buff from target", ELoca.UI), GameDefines.FormatTextAsInfo(Count.ToString(), false));
            }
            else
            {
                result += string.Format(Utils.LOCA("Removes {0} Buffs from target", ELoca.UI), GameDefines.FormatTextAsInfo(Count.ToString(), false));
            }
        }
        else
        {
            if (Count == 1)
            {
                result += string.Format(Utils.LOCA("Removes {0} Buff from targets", ELoca.UI), GameDefines.FormatTextAsInfo(Count.ToString(), false));
            }
            else
            {
                result += string.Format(Utils.LOCA("Removes {0} Buffs from targets", ELoca.UI), GameDefines.FormatTextAsInfo(Count.ToString(), false));
            }
        }
        return result;
    }
}
