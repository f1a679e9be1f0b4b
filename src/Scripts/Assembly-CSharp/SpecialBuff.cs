/// <summary>
/// Base class for special buffs: Stacks and BuffType are plain properties, and every virtual member
/// is a no-op or returns an empty string or false. Subclasses override only what they need: display
/// text, the stat hooks (CalculateCurrentStats and its post-multiplication variant), action
/// callbacks, the heal notice and upkeep triggers.
/// </summary>
public class SpecialBuff
{
    public int Stacks { get; set; }
    public BuffManager.ESpecialBuff BuffType { get; set; }

    public virtual string Name {
        get { return string.Empty; }
    }
    public virtual string Description {
        get { return string.Empty; }
    }
    public virtual string Icon {
        get { return string.Empty; }
    }

    public virtual bool EndsOnTurnEnd {
        get { return false; }
    }

    public virtual bool IsNegative {
        get { return false; }
    }

    public virtual void OnActionFinished(BaseAction action)
    {
    }

    public virtual void OnActionDamageStarted(ActionDamage action, bool isPreview)
    {
    }

    public virtual void OnActionHealStarted(ActionHeal action, bool isPreview)
    {
    }

    public virtual void OnHeal()
    {
    }

    public virtual void CalculateCurrentStats(Monster monster)
    {
    }

    public virtual void CalculateCurrentStatsPostMultiplication(Monster monster)
    {
    }

    public virtual void TriggerUpkeepEffects(Monster monster)
    {
    }
}
