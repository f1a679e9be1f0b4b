/// <summary>
/// On a non-preview damage hit, adds one stack of the configured special buff (Tether by default)
/// to the struck target. The caster's SkillManager limits this to once per action, and the overlay
/// shows a new instance of that buff.
/// </summary>
public class PassiveStickyImpact : PassiveSkill
{
    public BuffManager.ESpecialBuff Buff = BuffManager.ESpecialBuff.Tether;

    public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
    {
        return BuffManager.CreateSpecialBuff(Buff);
    }

    public override void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical, EProcType procType)
    {
        if (!IsPreview(action.Action) && action.Action.Caster.SkillManager.CheckOncePerActionTrigger(this))
        {
            target.BuffManager.AddSpecialBuff(Buff, 1, true);
        }
    }
}
