/*
 * Simulates a sagging rope bridge made of linked planks. Each plank sinks by a base sag from its
 * distance to the nearer end, plus eased player and follower weights. Contact sets a target weight
 * on the touched plank and spreads smaller targets along the links. Update eases the current
 * weights toward the targets, then zeroes the targets, so contact must set them again every frame.
 * The tilt animation is chosen by comparing this plank's height with its neighbours'.
 */
using UnityEngine;

public class RopeBridge : Interactable
{
    public RopeBridge LeftLink;
    public RopeBridge RightLink;
    public tk2dSpriteAnimator Animator;
    /// <summary>
    /// Set by contact or by a neighbour spreading weight. Cleared at the end of each Update.
    /// </summary>
    public float TargetPlayerWeight { get; set; }
    public float TargetFollowerWeight { get; set; }

    protected Vector3 originalPosition;
    /// <summary>
    /// Planks from this one to the nearer end, counting itself. A plank with two planks to its left
    /// and five to its right gets min(3, 6) = 3.
    /// </summary>
    private float distanceToFixedPoint;
    private float currentPlayerWeight;
    private float currentFollowerWeight;

    public override bool CanInteract()
    {
        return false;
    }

    public Vector3 OriginalPosition
    {
        get
        {
            return originalPosition;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        originalPosition = transform.position;
        // Computed once in Awake by walking the links, so LeftLink and RightLink must already be
        // assigned by then.
        distanceToFixedPoint = Mathf.Min(GetDistanceToFixedPoint(-1), GetDistanceToFixedPoint(1));

        UpdatePosition();
    }

    protected override void Start()
    {
        base.Start();
        UpdateVisuals();
    }

    protected override void Update()
    {
        base.Update();

        // Weights and position only change while the game is exploring.
        if( GameController.Instance == null || !GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Exploring))
        {
            return;
        }
        
        // The lerp closes 15% of the remaining gap per frame, so the speed depends on the frame
        // rate.
        if (currentPlayerWeight != TargetPlayerWeight)
        {
            if (TargetPlayerWeight > currentPlayerWeight) currentPlayerWeight = Mathf.Lerp(currentPlayerWeight, TargetPlayerWeight, 0.15f);
            else currentPlayerWeight = Mathf.Lerp(currentPlayerWeight, TargetPlayerWeight, 0.15f);
        }

        if (currentFollowerWeight != TargetFollowerWeight)
        {
            currentFollowerWeight = Mathf.Lerp(currentFollowerWeight, TargetFollowerWeight, 0.15f);
        }

        UpdatePosition();
        UpdateVisuals();

        // With no contact next frame, both weights ease back toward 0.
        TargetPlayerWeight = 0;
        TargetFollowerWeight = 0;
    }

    public override void PlayerContact()
    {
        // Weight is applied only if the player is grounded this frame or was grounded the frame
        // before.
        if (PlayerController.Instance.Physics.Collisions.below || PlayerController.Instance.OldCollisionBelow)
        {
            // Example: distance 3 gives 0.09. The cap of 1 is reached from distance 34 upward.
            TargetPlayerWeight = Mathf.Min(1, distanceToFixedPoint * 0.03f);
            SpreadPlayerWeight(-1, false);
            SpreadPlayerWeight(1, false);
        }
    }

    public void FollowerContact()
    {
        TargetFollowerWeight = Mathf.Min(1, distanceToFixedPoint * 0.03f);
        SpreadPlayerWeight(-1, true);
        SpreadPlayerWeight(1, true);
    }

    /// <summary>
    /// Recursively walks one direction along the chain. Each neighbour's target is this plank's
    /// target minus a falloff, floored at 0. Player weight loses 0.03 per step leftward and 0.04
    /// rightward, follower weight 0.03 either way. Leftward follower weight is added to the
    /// neighbour's existing target, while the other cases replace it. Example: a player target of
    /// 0.09 gives 0.06, 0.03, then 0 going left.
    /// </summary>
    public void SpreadPlayerWeight(int direction, bool isFollower)
    {
        if (direction == -1 && LeftLink != null)
        {
            if(isFollower)
            {
                LeftLink.TargetFollowerWeight += Mathf.Max(0, TargetFollowerWeight - 0.03f);
            }
            else
            {
                LeftLink.TargetPlayerWeight = Mathf.Max(0, TargetPlayerWeight - 0.03f);
            }
            LeftLink.SpreadPlayerWeight(direction, isFollower);
        }
        else if (direction == 1 && RightLink != null)
        {
            if (isFollower)
            {
                RightLink.TargetFollowerWeight = Mathf.Max(0, TargetFollowerWeight - 0.03f);
            }
            else
            {
                RightLink.TargetPlayerWeight = Mathf.Max(0, TargetPlayerWeight - 0.04f);
            }
            RightLink.SpreadPlayerWeight(direction, isFollower);
        }
    }

    protected void UpdateVisuals()
    {
        // Positions are rounded so that sub-unit differences do not flip the animation. A
        // neighbour higher than this plank counts for that side.
        bool left = LeftLink != null && Mathf.RoundToInt(LeftLink.transform.position.y) > Mathf.RoundToInt(transform.position.y);
        bool right = RightLink != null && Mathf.RoundToInt(RightLink.transform.position.y) > Mathf.RoundToInt(transform.position.y);

        if (left && right)
        {
            Animator.Play("normal");
        }
        else if (left)
        {
            Animator.Play("left");
        }
        else if (right)
        {
            Animator.Play("right");
        }
        else
        {
            Animator.Play("normal");
        }
    }

    public void UpdatePosition()
    {
        // Example: distance 4 gives sqrt(4) * 4 = 8 units of sag. Full player weight adds 12 units
        // and full follower weight adds 8.
        transform.position = originalPosition + Vector3.down * (Mathf.Sqrt(distanceToFixedPoint) * 4 + currentPlayerWeight * 12 + currentFollowerWeight * 8);
    }

    public float GetDistanceToFixedPoint(int direction)
    {
        if (direction == 1)
        {
            // An end plank counts as 1, so distances start at 1.
            if (RightLink == null) return 1;
            return RightLink.GetDistanceToFixedPoint(direction) + 1;
        }
        else
        {
            if (LeftLink == null) return 1;
            return LeftLink.GetDistanceToFixedPoint(direction) + 1;
        }
    }
}
