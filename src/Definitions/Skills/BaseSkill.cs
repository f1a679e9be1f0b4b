/*
 * Base for skills shown in menu lists. It offers name, icon and text accessors that subclasses can
 * override, plus AddBuff. When the source chain holds an action with an ActionBuff, AddBuff queues
 * the buff 0.4 s after that action's last queued buff and extends the action by the same time.
 * Otherwise it applies the buff to the target at once.
 */
using UnityEngine;

public class BaseSkill : Referenceable, IMenuListDisplayable
{
    public string Name;
    public string Icon;

    public virtual string GetName()
    {
        return Utils.LocalizeString(Name);
    }

    public virtual string GetFullName()
    {
        return GetName();
    }

    public virtual string GetIcon()
    {
        return Icon;
    }

    public virtual string GetInfoText()
    {
        return string.Empty;
    }

    public virtual string GetIconInfo()
    {
        return string.Empty;
    }
    
    void Start () {
	}
	
	void Update () {
		
	}
    
    protected void AddBuff(BuffSourceChain source, Monster target, BuffManager.BuffType buffType)
    {
        if (source.GetAction() != null)
        {
            ActionBuff actionBuff = source.GetAction().GetComponent<ActionBuff>();

            if (actionBuff != null)
            {
                // Each queued buff lands 0.4 s after the previous one; a last time of 1.2 gives
                // 1.6, and the action's Duration grows by 0.4 to cover it.
                actionBuff.AddToQueue(source, target, actionBuff.GetLastBuffQueueItem().time + 0.4f, buffType);
                actionBuff.Action.Duration += 0.4f;
            }
        }
        else
        {
            target.BuffManager.AddBuff(source, buffType);
        }
    }

    public virtual string GetTooltip(Monster monster)
    {
        return "";
    }
}
