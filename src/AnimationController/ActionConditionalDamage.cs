/*
 * Adds extra hits to an action's damage when the single target carries a required debuff, and
 * lengthens the action to fit them. OnActionDamageStarted queues hits on the given ActionDamage,
 * either one per debuff stack or one per entry in HitTimings. Outside previews it also extends
 * Action.Duration and schedules StartAnimElement after AnimElementDelay. GetTooltip describes the
 * same two modes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionConditionalDamage : ActionModifier
{
    public BuffManager.DebuffType requiredDebuff;

    public bool HitForEveryDebuffStack;

    public float PerHitDelay = 0.2f;

    public List<float> HitTimings;

    public float DamageMultiplicator = 0.2f;

    public float DurationIncrease;

    public GameObject AnimElement;

    public GameObject FlippedAnimElement;

    public float AnimElementDelay;

    public override void OnActionDamageStarted(ActionDamage actionDamage)
    {
        // Casts straight to Monster, so this modifier expects a single-target action.
        Monster target = (Monster)Action.Target;
        if (target.BuffManager.HasDebuff(requiredDebuff))
        {
            if (HitForEveryDebuffStack)
            {
                for (int i = 0; i < target.BuffManager.GetDebuffStacks(requiredDebuff); i++)
                {
                    // Stack hits start at HitTimings[0] and follow PerHitDelay apart. Each deals
                    // DamageMultiplicator times the attack stat.
                    actionDamage.AddDamageToQueue(target, DamageMultiplicator * actionDamage.GetAttackStatValue(), HitTimings[0] + i * PerHitDelay);
                }
            }
            else
            {
                foreach (float timing in HitTimings)
                    actionDamage.AddDamageToQueue(target, DamageMultiplicator * actionDamage.GetAttackStatValue(), timing);
            }

            if (!IsPreview())
            {
                // Example: 3 stacks with PerHitDelay 0.2 add DurationIncrease + 0.4 s, covering
                // the hits at +0.2 and +0.4.
                Action.Duration += DurationIncrease + (HitForEveryDebuffStack ? (target.BuffManager.GetDebuffStacks(requiredDebuff) - 1) * PerHitDelay : 0);

                if (this.AnimElement != null || FlippedAnimElement != null)
                    Timer.StartTimer(gameObject, AnimElementDelay, StartAnimElement);
            }
        }
    }

    private void StartAnimElement()
    {
        Monster target = (Monster)Action.Target;

        if (this.AnimElement != null)
            global::AnimElement.PlayAnimElement(this.AnimElement, target.transform.position);

        if (FlippedAnimElement != null)
            global::AnimElement.PlayAnimElement(FlippedAnimElement, target.transform.position, true);
    }

    public string GetTooltip()
    {
        if (HitForEveryDebuffStack)
            return Utils.GetTooltipNewLine() + string.Format(Utils.LOCA("Deals an additional {0} hit for every {1} on the target", ELoca.UI), GameDefines.FormatTextAsInfo(DamageMultiplicator * 100 + "%"), GameDefines.FormatTextAsInfo(BuffManager.GetDebuffName(requiredDebuff)));
        else
        {
            // Example: two timings at 0.2 read "2 x 20% (40%)". A single timing omits the total.
            string doubleDamageString = HitTimings.Count > 1 ? "(" + HitTimings.Count * DamageMultiplicator * 100 + "%) " : string.Empty;
            string tmp = GameDefines.FormatTextAsInfo(HitTimings.Count.ToString()) + " x " + GameDefines.FormatTextAsInfo((DamageMultiplicator * 100) + "% ") + doubleDamageString;
            return Utils.GetTooltipNewLine() + string.Format(Utils.LOCA("Deals additional {0} damage if the target has {1} (Debuff)", ELoca.UI), tmp, GameDefines.FormatTextAsInfo(BuffManager.GetDebuffName(requiredDebuff)));
        }
    }
}
