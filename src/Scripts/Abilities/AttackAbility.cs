/*
 * Runs a timed attack by the player's follower. Over Duration seconds it spawns animation elements
 * at scheduled delays and tests a hit box at scheduled timings. Direction is taken from the
 * follower at StartAction and used for every spawn and hit test, so turning mid-attack moves
 * neither. Hit interactables whose type is listed get TriggeredByAttack. Such a hit, or an edge
 * collider in the box, plays the impact element once per attack. Positions come from
 * GetAnimPosition, measured from the follower's leading edge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AttackAbility : ExploreAbility
{
    public GameObject AnimElement;
    public GameObject AnimElementOnImpact;
    /// <summary>
    /// Walked in list order: a trigger with a smaller Delay than an earlier one still waits for
    /// that one.
    /// </summary>
    public List<AnimElementTriggers> Triggers;
    public Vector2 HitBox = new Vector2(32, 32);
    public Vector2 HitOffset = Vector2.zero;
    /// <summary>
    /// Seconds since start for each hit check, walked in order like Triggers.
    /// </summary>
    public List<float> HitTimings;
    public float Duration = 1;
    public List<InteractableType> InteractableTypes;
    protected int hitCounter;
    protected int triggerCounter;
    protected float dTimeAcc;
    protected int direction;
    protected bool triggeredImpactEffect;
    
    /// <summary>
    /// The most recently spawned element; TriggerImpactEffect uses its position, and FinishAction
    /// clears it.
    /// </summary>
    public AnimElement AnimElementInstance { get; set; }

    [Serializable]
    public struct AnimElementTriggers
    {
        public bool FlipVertically;
        public float Delay;
        public Vector3 Offset;
        public List<AnimElementOverride> Overrides;
    }

    /// <summary>
    /// If nothing blocks 24 units ahead, a 32-unit downward ray from 16 units ahead looks for
    /// floor. When it hits, the offset runs from the bottom of the player's collider to the hit
    /// point; in every other case it is zero.
    /// </summary>
    public override Vector3 GetPlayerOffset()
    {
        var offset = Vector2.zero;
        var raycast = Physics2D.Raycast(PlayerController.Instance.PlayerPosition, Vector2.right * PlayerController.Instance.Direction, 24, PlayerController.Instance.Physics.CollisionMask);
        if (raycast.collider == null)
        {
            raycast = Physics2D.Raycast(PlayerController.Instance.PlayerPosition + Vector3.right * PlayerController.Instance.Direction * 16, Vector2.down, 32, PlayerController.Instance.Physics.CollisionMask);
            if (raycast.collider != null)
            {
                Vector3 playerPos = PlayerController.Instance.PlayerPosition;
                BoxCollider2D collider = PlayerController.Instance.Physics.PhysObject.Collider;
                // Collider offset.y minus half its height is the collider's bottom, rounded to
                // whole units.
                offset = raycast.point - new Vector2(playerPos.x, Mathf.RoundToInt(playerPos.y + collider.offset.y - collider.size.y / 2));
            }
        }
        return offset;
    }

    public override void StartAction()
    {
        dTimeAcc = 0;
        hitCounter = 0;
        triggerCounter = 0;
        triggeredImpactEffect = false;
        direction = PlayerController.Instance.Follower.Direction;
        PlayerController.Instance.Follower.PlayAnimation("attackFast");
    }

    public override void FinishAction()
    {
        PlayerController.Instance.Follower.PlayAnimation("idle");
        AnimElementInstance = null;
    }

    public override bool IsFinished()
    {
        return dTimeAcc > Duration;
    }

    public override void UpdateAction()
    {
        dTimeAcc += Time.deltaTime;

        // A while loop, so every trigger whose delay falls within the same frame spawns in that
        // frame.
        while (triggerCounter < Triggers.Count && dTimeAcc >= Triggers[triggerCounter].Delay)
        {
            PlayerFollower follower = PlayerController.Instance.Follower;
            AnimElementInstance = global::AnimElement.PlayAnimElement(AnimElement, GetAnimPosition(Triggers[triggerCounter].Offset), direction == -1, Triggers[triggerCounter].FlipVertically);

            foreach (var elementOverride in Triggers[triggerCounter].Overrides)
            {
                elementOverride.Apply(AnimElementInstance);
            }
            triggerCounter++;
        }

        // At most one hit check runs per frame, so timings closer together than a frame spread
        // over consecutive frames.
        if (hitCounter < HitTimings.Count && dTimeAcc >= HitTimings[hitCounter])
        {
            // Shifting the centre forward by half the width makes the box start at the anim
            // position plus HitOffset and extend forward; with a 32-wide box the centre is 16
            // units ahead.
            Vector3 attackPos = GetAnimPosition((Vector3) (HitOffset + Vector2.right * HitBox.x / 2));
            Collider2D[] cols = Physics2D.OverlapBoxAll(attackPos, HitBox, 0f);

            // Outlines the hit box in the editor for 3 seconds.
            Debug.DrawRay(attackPos + new Vector3(-HitBox.x / 2, HitBox.y / 2), Vector3.right * HitBox.x, Color.cyan, 3f);
            Debug.DrawRay(attackPos + new Vector3(-HitBox.x / 2, HitBox.y / 2), Vector3.down * HitBox.y, Color.cyan, 3f);
            Debug.DrawRay(attackPos + new Vector3(-HitBox.x / 2, -HitBox.y / 2), Vector3.right * HitBox.x, Color.cyan, 3f);
            Debug.DrawRay(attackPos + new Vector3(HitBox.x / 2, HitBox.y / 2), Vector3.down * HitBox.y, Color.cyan, 3f);
            foreach (var col in cols)
            {
                if (col != null)
                {
                    Interactable interactable = col.gameObject.GetComponent<Interactable>();
                    // Only listed types count; a null list lets no interactable be triggered.
                    if (interactable != null && InteractableTypes != null && InteractableTypes.Contains(interactable.InteractableType))
                    {
                        interactable.TriggeredByAttack(this);
                        TriggerImpactEffect();
                    }

                    // Edge colliders count for the impact effect without any interactable call.
                    if (col is EdgeCollider2D)
                    {
                        TriggerImpactEffect();
                    }
                }
            }

            hitCounter++;
        }
    }

    void TriggerImpactEffect()
    {
        // Only the first qualifying hit of an attack plays the impact; StartAction resets the
        // flag.
        if (AnimElementOnImpact != null && !triggeredImpactEffect)
        {
            triggeredImpactEffect = true;
            global::AnimElement.PlayAnimElement(AnimElementOnImpact, AnimElementInstance.transform.position, direction == -1, false);
        }
    }

    /// <summary>
    /// Example: a follower 20 wide facing left with offset (10,0) gives the centre minus 10 for the
    /// edge, minus 10 more for the offset, so x is the centre minus 20.
    /// </summary>
    Vector3 GetAnimPosition(Vector3 offset)
    {
        PlayerFollower follower = PlayerController.Instance.Follower;
        offset.x *= direction;

        return follower.GetCenterPosition()
            + Vector3.right * Mathf.RoundToInt(((follower.Monster.Sprite.GetUntrimmedBounds().size.x) / 2) * direction)
            + offset;
    }
}
