/*
 * Holds one serialized tweak, made of a type and a single float, that Apply writes onto an
 * AnimElement that has already been spawned. Apply picks a branch from OverrideType. Each branch
 * reaches into the sibling component it needs (particle, projectile, position, scale or color
 * tween, sprite), so the element must carry that component or the lookup returns null. Several
 * duration branches also update AnimElement.Duration, so the element's overall lifetime follows
 * the changed sub-effect. AttackAbility calls Apply for each override of a trigger right after it
 * plays that trigger's element.
 */
using UnityEngine;

[System.Serializable]
public class AnimElementOverride
{
    /// <summary>
    /// Picks the branch Apply runs. Parameter's meaning depends on it: seconds, a scale, a factor,
    /// an angle in degrees or an offset range.
    /// </summary>
    public AnimElementOverrideType OverrideType;
    public float Parameter;

    public void Apply(AnimElement animElement)
    {
        switch (OverrideType)
        {
            // AnimElementParticle plays in Start only when Delay is 0; otherwise Update plays it
            // once its timer reaches Delay.
            case AnimElementOverrideType.ParticleDelay:
                animElement.GetComponent<AnimElementParticle>().Delay = Parameter;
                break;
            case AnimElementOverrideType.ParticleDuration:
                // Any value other than -1 makes the particle restart with this duration, and the
                // element's lifetime is set to match.
                animElement.GetComponent<AnimElementParticle>().DurationOverride = Parameter;
                animElement.Duration = Parameter;
                break;

            case AnimElementOverrideType.ProjectileDuration:
                animElement.GetComponent<AnimElementProjectile>().MoveDuration = Parameter;
                // The element's lifetime follows the projectile's travel time.
                animElement.Duration = Parameter;
                break;
            case AnimElementOverrideType.ProjectileCurve:
                animElement.GetComponent<AnimElementProjectile>().MoveCurve = Parameter;
                break;

            case AnimElementOverrideType.ScaleX:
                // Mathf.Sign keeps an existing flip: a localScale.x of -1 with Parameter 2 becomes
                // -2.
                animElement.transform.localScale = Utils.VectorChangeX(animElement.transform.localScale, Mathf.Sign(animElement.transform.localScale.x) * Parameter);
                break;
            case AnimElementOverrideType.ScaleY:
                animElement.transform.localScale = Utils.VectorChangeY(animElement.transform.localScale, Mathf.Sign(animElement.transform.localScale.y) * Parameter);
                break;
            case AnimElementOverrideType.Alpha:
                // Alpha is multiplied, not replaced: an alpha of 0.8 with Parameter 0.5 gives 0.4.
                if (animElement.GetComponent<tk2dBaseSprite>() != null)
                {
                    Color color = animElement.GetComponent<tk2dBaseSprite>().color;
                    color.a *= Parameter;
                    animElement.GetComponent<tk2dBaseSprite>().color = color;
                }
                // Queued tweens are scaled as well, so later color steps keep the reduced opacity.
                ColorTween colorTween = animElement.GetComponent<ColorTween>();
                if (colorTween != null)
                {
                    colorTween.CurrentTween.endColor = Utils.ColorChangeAlpha(colorTween.CurrentTween.endColor, colorTween.CurrentTween.endColor.a * Parameter);
                    colorTween.CurrentTween.startColor = Utils.ColorChangeAlpha(colorTween.CurrentTween.startColor, colorTween.CurrentTween.startColor.a * Parameter);
                    foreach (var t in colorTween.QueuedTweens)
                    {
                        t.endColor = Utils.ColorChangeAlpha(t.endColor, t.endColor.a * Parameter);
                        t.startColor = Utils.ColorChangeAlpha(t.startColor, t.startColor.a * Parameter);
                    }
                }
                break;
            case AnimElementOverrideType.PositionTweenDuration:
                animElement.GetComponent<PositionTween>().CurrentTween.duration = Parameter;
                // Max lets a tween duration lengthen the element's lifetime but never shorten it.
                animElement.Duration = Mathf.Max(animElement.Duration, Parameter);
                break;

            case AnimElementOverrideType.ScaleTweenDuration:
                animElement.GetComponent<ScaleTween>().CurrentTween.duration = Parameter;
                animElement.Duration = Mathf.Max(animElement.Duration, Parameter);
                break;
            case AnimElementOverrideType.ColorTweenDuration:
                animElement.GetComponent<ColorTween>().CurrentTween.duration = Parameter;
                animElement.Duration = Mathf.Max(animElement.Duration, Parameter);
                break;

            case AnimElementOverrideType.ScaleTweenMultiplicatorY:
                // Both start and end Y are multiplied, so the whole scale animation stretches by
                // the same factor.
                animElement.GetComponent<ScaleTween>().CurrentTween.startScale = Utils.VectorChangeY(
                    animElement.GetComponent<ScaleTween>().CurrentTween.startScale, 
                    animElement.GetComponent<ScaleTween>().CurrentTween.startScale.y * Parameter
                );
                animElement.GetComponent<ScaleTween>().CurrentTween.endScale = Utils.VectorChangeY(
                    animElement.GetComponent<ScaleTween>().CurrentTween.endScale,
                    animElement.GetComponent<ScaleTween>().CurrentTween.endScale.y * Parameter
                );
                break;
            case AnimElementOverrideType.PositionTweenJumpOffset:
                animElement.GetComponent<PositionTween>().CurrentTween.jumpOffset = Parameter;
                break;
            case AnimElementOverrideType.SubElementRotation:
                // Each direct child gets an absolute Z rotation of Parameter degrees, which
                // replaces its own rotation.
                foreach (Transform t in animElement.transform)
                {
                    t.transform.localRotation = Quaternion.Euler(0, 0, Parameter);
                }
                break;
            case AnimElementOverrideType.Fadeout:
                // Sets the delay of the last queued color tween. QueuedTweens must hold at least
                // one tween or the index is out of range.
                animElement.GetComponent<ColorTween>().QueuedTweens[animElement.GetComponent<ColorTween>().QueuedTweens.Count - 1].delay = Parameter;
                break;
            case AnimElementOverrideType.RandomXOffset:
                // Float Random.Range includes both ends, so a Parameter of 4 shifts x by any
                // amount in [-4, 4].
                animElement.OffsetPosition(new Vector3(Random.Range(-Parameter, Parameter), 0, 0));
                break;
            case AnimElementOverrideType.RandomYOffset:
                animElement.OffsetPosition(new Vector3(0, Random.Range(-Parameter, Parameter), 0));
                break;
        }
    }
}
