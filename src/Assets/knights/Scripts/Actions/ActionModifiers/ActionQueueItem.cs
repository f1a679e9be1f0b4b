/*
 * Base queue entry for a BaseAction; subclasses override Execute, empty here.
 */
using UnityEngine;

    public class ActionQueueItem
    {
        public float time;

        public virtual void Execute(BaseAction action)
        {
        }
    }
