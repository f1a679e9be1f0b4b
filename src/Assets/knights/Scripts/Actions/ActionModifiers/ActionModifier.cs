/*
 * Base for components that add behaviour to a BaseAction on the same object. It caches that action
 * in Awake and resolves the action's target, one monster or a MonsterList, into per-monster calls.
 */
using System;
using UnityEngine;

public class ActionModifier : MonoBehaviour
{
    protected BaseAction action;
    /// <summary>
    /// Falls back to a component lookup when the cached field is null, e.g. after PrecalculateHeal
    /// clears it.
    /// </summary>
    public BaseAction Action
    {
        get
        {
            if (action != null)
            {
                return action;
            }
            return GetComponent<BaseAction>();
        }
    }

    /// <summary>
    /// True when the action's object is in no valid scene, whose name is null.
    /// </summary>
    public bool IsPreview()
    {
        return Action.gameObject.scene.name == null;
    }

    protected virtual void Awake()
    {
        action = GetComponent<BaseAction>();
    }
    void Update()
    {

    }

    public virtual void OnActionDamageStarted(ActionDamage actionDamage)
    {
    }

    public delegate void AddQueueEntryFunction(Monster monster, float delay);

    /// <summary>
    /// Living targets get delay, delay + perTargetDelay, delay + 2 × perTargetDelay and so on; dead
    /// ones take no slot.
    /// </summary>
    protected void AddQueueEntryPerTarget(AddQueueEntryFunction method, float delay, float perTargetDelay = 0.0f)
    {
        if (action.Target is Monster)
        {
            method((Monster)action.Target, delay);
        }
        else
        {
            MonsterList list = (MonsterList)action.Target;

            int counter = 0;
            for (int i = 0; i < list.Monsters.Count; i++)
            {
                Monster monster = list.Monsters[i];
                if (!monster.IsDead())
                {
                    method(monster, delay + perTargetDelay * counter);
                    counter++;
                }
            }
        }
    }

    /// <summary>
    /// The stagger here uses the list index, so dead entries leave gaps: with 0.2 and [alive, dead,
    /// alive] the first runs now and the third through Timer after 0.4 s.
    /// </summary>
    protected void ExecuteOnTargets(Timer.TimeoutFunctionMonster method, float perTargetDelay = 0.0f)
    {
        if (action.Target is Monster)
        {
            method((Monster)action.Target);
        }
        else
        {
            MonsterList list = (MonsterList)action.Target;

            for (int i = 0; i < list.Monsters.Count; i++)
            {
                Monster monster = list.Monsters[i];
                if (!monster.IsDead())
                {
                    if (perTargetDelay * i == 0)
                    {
                        method(monster);
                    }
                    else
                    {
                        Timer.StartTimer(gameObject, i * perTargetDelay, method, monster);
                    }
                }
            }
        }
    }
}
