/*
 * Queues one item at Delay whose execution runs ReviveMonster through ExecuteOnTargets, passing
 * this modifier to Monster.Revive.
 */
using UnityEngine;

public class ActionRevive : ActionModifier
{
    public float Delay = 0.0f;

    void Start()
    {
        ReviveQueueItem item = new ReviveQueueItem();
        action.AddToActionQueue(item, Delay);
    }

    void ReviveMonster(Monster monster)
    {
        monster.Revive(this);
    }

    public string GetTooltip(BaseAction action)
    {
        // Single and dead-ally targeting read as one target; any other type reads as all allies.
        if (action.TargetType == ETargetType.SingleAlly || action.TargetType == ETargetType.DeadAlly)
        {
            return Utils.LOCA("Revives target", ELoca.UI) + Utils.GetTooltipNewLine();
        }
        else
        {
            return Utils.LOCA("Revives all allies", ELoca.UI) + Utils.GetTooltipNewLine();
        }
    }

    protected class ReviveQueueItem : ActionQueueItem
    {
        public override void Execute(BaseAction action)
        {
            // Targets are resolved when the item executes, not when Start queues it.
            action.GetComponent<ActionRevive>().ExecuteOnTargets(action.GetComponent<ActionRevive>().ReviveMonster);
        }
    }
}
