/*
 * Plays five frost parts on the single target, fading each in and shrinking every part after the
 * first from a larger scale, then after DurationTillCollapse plays their collapse, fades them out
 * and drops them 10 units.
 */
using UnityEngine;


public class ActionFrost : ActionAnimation
{
    public float DurationTillCollapse;

    protected override void PlayAnimations()
    {
        for (int i = 0; i < 5; i++)
        {
            PlayAnimation((Monster)action.Target);

            ColorTween.StartTween(GOs[i], GameDefines.GrayZeroA, GameDefines.GrayAlpha(0.3f), 0.3f,
                ColorTween.Type.Linear);

            // Part i starts at scale 1 + 0.75 * i, so the last part shrinks from 4 to 1.
            if (i > 0)
                ScaleTween.StartTween(GOs[i], Vector2.one * (i * 0.75f + 1), Vector2.one, 0.3f,
                    ScaleTween.Type.Accelerated);
        }

        Timer.StartTimer(gameObject, DurationTillCollapse, Collapse);
    }

    protected void Collapse()
    {
        foreach (GameObject part in GOs)
        {
            part.GetComponent<tk2dSpriteAnimator>().Play("collapse");

            ColorTween.StartTween(part, GameDefines.GrayAlpha(0.3f), GameDefines.GrayZeroA, 0.2f,
                ColorTween.Type.Linear, 0.2f);
            PositionTween.StartTween(part, part.transform.position, part.transform.position + new Vector3(0, -10, 0), 0.4f,
                PositionTween.Type.Linear);
        }
    }
}
