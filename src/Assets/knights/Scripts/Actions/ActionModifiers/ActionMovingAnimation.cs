/*
 * Extends ActionAnimation so each animation object glides from a start point to its target,
 * optionally along an arc. Update repositions objects while isMoving holds, and
 * CheckAnimationDeath keeps looping clips alive until the move ends.
 */
using UnityEngine;

public class ActionMovingAnimation : ActionAnimation
{
    public float moveDelay = 0.0f;
    public float moveDuration = 0.0f;
    public Vector3 MoveFromOffset = new Vector3(0, 0, -1);
    public float moveCurve = 0.0f;
    public bool moveFromCaster = false;
    public EMovementType MovementType = EMovementType.Linear;

    protected bool isMoving = false;

    protected override void Start()
    {
        // Mirrors the start offset before the base Start runs.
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
            foreach (GameObject go in GOs)
            {
                UpdatePosition(go);

                // Ends once the last staggered object can have arrived: moveDuration 0.5, three
                // targets 0.1 apart and moveDelay 0.2 give 0.5 + 0.2 + 0.2 = 0.9 s.
                float totalDuration = moveDuration + (targetCount - 1) * MultipleEnemiesDelay + moveDelay;
                if (timer > totalDuration)
                {
                    isMoving = false;
                }
            }
        }
    }

    protected override void CheckAnimationDeath()
    {
        for (int i = GOs.Count - 1; i >= 0; i--)
        {
            tk2dSpriteAnimator animator = GOs[i].GetComponent<tk2dSpriteAnimator>();
            // A looping clip never stops by itself, so it is hidden once movement is over.
            if (!animator.Playing || (animator.CurrentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop && !isMoving))
            {
                GOs[i].SetActive(false);
            }
        }
    }

    protected override void PlayAnimation(Monster monster)
    {
        if (moveDuration > 0)
        {
            isMoving = true;
        }

        base.PlayAnimation(monster);
    }

    protected override void UpdatePosition(GameObject go)
    {
        Vector3 position;
        if (isMoving)
        {
            // Each object starts MultipleEnemiesDelay later per position in GOs, after moveDelay;
            // the factor is clamped to 0..1.
            float lerpFac = Mathf.Clamp01((timer - GOs.IndexOf(go) * MultipleEnemiesDelay - moveDelay) / moveDuration);
            float originalLerpFac = lerpFac;
            lerpFac = Utils.InterpolateMovement(lerpFac, MovementType);

            Vector3 start = (moveFromCaster ? action.Caster.transform.position : GetTargetPosition(go)) + MoveFromOffset;
            Vector3 end = GetTargetPosition(go) + Offset;

            position = Vector3.Lerp(start, end, lerpFac);

            if (moveCurve != 0)
            {
                // Parabolic lift, zero at both ends and moveCurve at the midpoint, using the
                // unshaped factor: moveCurve 2 at a quarter of the way adds 2 × 0.75 = 1.5.
                position.y += moveCurve * (1 - Mathf.Pow(originalLerpFac * 2 - 1, 2));
            }
        }
        else
        {
            position = GetTargetPosition(go) + Offset;
        }

        go.transform.position = position;
    }
}
