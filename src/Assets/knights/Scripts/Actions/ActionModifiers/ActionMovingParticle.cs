/*
 * Flies each particle object from a start point (the caster's position, or its own target's
 * position, plus MoveFromOffset) to its target position plus Offset over moveDuration. Moving
 * starts when the effect plays with a positive duration, and each particle starts
 * MultipleEnemiesDelay later than the one before it. Once the last particle's window has passed,
 * every particle stays at its target.
 */
using UnityEngine;

public class ActionMovingParticle : ActionParticle
{
    public Vector3 MoveFromOffset;
    public float moveDuration;
    public float moveCurve = 0.0f;
    public bool moveFromCaster = false;
    public bool moveAccelerated = false;
    public EOrientation CasterOrientation = EOrientation.BottomCenter;

    protected bool isMoving = false;

    protected override void Start()
    {
        // Mirror the start offset's x for flipped actions, once, before base.Start runs.
        if (IsFlippedHorizontally())
        {
            MoveFromOffset = new Vector3(-MoveFromOffset.x, MoveFromOffset.y, MoveFromOffset.z);
        }

        base.Start();
    }

    protected override void Update()
    {
        base.Update();

        if (isMoving)
        {
            foreach (GameObject go in particleGOs)
            {
                UpdatePosition(go);

                // The last particle starts (targetCount - 1) * MultipleEnemiesDelay late; with 3
                // targets, delay 0.2 and duration 1, moving stops after the timer passes 1.4.
                if (timer > moveDuration + (targetCount - 1) * MultipleEnemiesDelay)
                {
                    isMoving = false;
                }
            }
        }
    }

    protected override void PlayParticleEffect()
    {
        if (moveDuration > 0)
        {
            isMoving = true;
        }

        base.PlayParticleEffect();
    }

    protected override void UpdatePosition(GameObject particleGO)
    {
        Vector3 position;
        if (isMoving)
        {
            // Staggered progress, clamped so waiting particles sit at the start and finished ones
            // at the end.
            float lerpFac = Mathf.Clamp01((timer - particleGOs.IndexOf(particleGO) * MultipleEnemiesDelay) / moveDuration);
            float originalLerpFac = lerpFac;

            if (moveAccelerated)
            {
                lerpFac = lerpFac * lerpFac;
            }

            Vector3 start = (moveFromCaster ? GetCasterPosition() : GetTargetPosition(particleGO)) + MoveFromOffset;
            Vector3 end = GetTargetPosition(particleGO) + Offset;

            position = Vector3.Lerp(start, end, lerpFac);

            if (moveCurve != 0)
            {
                // 1 - (2t - 1)^2 is 0 at both ends and 1 at t = 0.5. The unaccelerated factor
                // keeps the arc's peak at mid-time.
                position.y += moveCurve * (1 - Mathf.Pow(originalLerpFac * 2 - 1, 2));
            }
        }
        else
        {
            position = GetTargetPosition(particleGO) + Offset;
        }

        particleGO.transform.position = position;
    }

    protected Vector3 GetCasterPosition()
    {
        return Utils.GetOrientationPosition(action.Caster, CasterOrientation);
    }
}
