/*
 * Makes allies' next incoming attack go to the caster, after playing an animation element at the
 * caster.
 */
using UnityEngine;

public class ActionRedirect : ActionModifier
{
    public Vector3 Offset;
    public GameObject AnimElement;

    void Start()
    {
        Vector3 offset = Offset;
        // The x offset is mirrored by the caster's Direction, and the element is flipped when
        // Direction is not 1.
        offset.x *= Action.Caster.Direction;
        global::AnimElement.PlayAnimElement(AnimElement, Action.Caster.transform.position + offset, Action.Caster.Direction != 1);

        if (Action.TargetType == ETargetType.SingleAlly)
        {
            Monster target = (Monster)Action.Target;
            if (target != Action.Caster)
            {
                RedirectNextAttack(target);
            }
        }
        else
        {
            // Every listed monster other than the caster gets the redirect.
            foreach (Monster target in ((MonsterList)Action.Target).Monsters)
            {
                if (target != Action.Caster)
                {
                    RedirectNextAttack(target);
                }
            }
        }
    }

    void RedirectNextAttack(Monster monster)
    {
        // Removing first keeps a single Redirect buff per monster, which the new one then points
        // at the caster.
        monster.BuffManager.RemoveSpecialBuff(BuffManager.ESpecialBuff.Redirect, 0, false);
        ((RedirectBuff)monster.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Redirect, 1, true)).RedirectTo = Action.Caster;
    }

    public string GetTooltip(BaseAction action)
    {
        if (action.TargetType == ETargetType.SingleAlly)
        {
            return Utils.LOCA("Redirects the next attack on target ally to this Monster.", ELoca.UI) + Utils.GetTooltipNewLine();
        }
        else
        {
            return Utils.LOCA("Redirects the next attacks to both allies to this Monster.", ELoca.UI) + Utils.GetTooltipNewLine();
        }
    }
}
