/*
 * Records the ordered list of skills through which a buff came, along with the monster currently
 * credited as its source. Add appends a skill, replaces Source and returns the same instance so
 * calls can be chained. GetAction returns the first BaseAction in the list, or null if there is
 * none. HasSkill compares entries with ==.
 */
using System.Collections.Generic;

public class BuffSourceChain
{
    public Monster Source { get; protected set; }
    List<BaseSkill> sourceChain = new List<BaseSkill>();

    public BuffSourceChain(Monster source)
    {
        Source = source;
    }
    
    public BuffSourceChain(BaseSkill baseSkill, Monster source)
    {
        this.sourceChain.Add(baseSkill);
        Source = source;
    }
    
    public BuffSourceChain Add(BaseSkill skill, Monster source)
    {
        sourceChain.Add(skill);
        Source = source;
        return this;
    }

    public BaseAction GetAction()
    {
        foreach (var skill in sourceChain)
        {
            if (skill is BaseAction)
            {
                return (BaseAction) skill;
            }
        }

        return null;
    }

    public bool HasSkill(BaseSkill otherSkill)
    {
        foreach (var skill in sourceChain)
        {
            if (skill == otherSkill) return true;
        }

        return false;
    }
}
