/*
 * Moves its AnimElement from a point on the caster to the element's target with a single position
 * tween started in Start. The start point is the caster's point for CasterOrientation plus
 * CasterOffset. The end point is TargetPosition plus TargetOffset. MoveDuration, MovementType and
 * Delay drive the tween, and MoveCurve becomes its JumpOffset.
 */
using System;
using UnityEngine;

public class AnimElementProjectile : MonoBehaviour
{

    public Vector3 CasterOffset;
    public Vector3 TargetOffset;
    public EOrientation CasterOrientation;

    public float MoveDuration;
    public float MoveCurve;
    public float Delay = 0f;

    public PositionTween.Type MovementType;

    private void Start()
    {
        AnimElement animelement = GetComponent<AnimElement>();

        Vector2 casterOrientation = GameDefines.OrientationToVector(CasterOrientation);
        Vector2 extend = animelement.Caster.Sprite.GetUntrimmedBounds().extents;

        casterOrientation.x *= animelement.Caster.Direction;

        Vector3 targetPosition = animelement.TargetPosition + TargetOffset;
        Vector3 startPosition = Utils.GetOrientationPosition(animelement.Caster, CasterOrientation) + CasterOffset;
        PositionTween.StartTween(gameObject, startPosition, targetPosition, MoveDuration, MovementType, Delay).JumpOffset = MoveCurve;

    }
}
