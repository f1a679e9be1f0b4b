/*
 * Drives a walking monster in exploration with idle, walking and jumping states. Each state sets a
 * horizontal target velocity, gravity acts each frame, and movement goes through PhysicalObject.
 * While walking, an optional hop offset is added to the drawn position only, leaving the physical
 * position unchanged.
 */
using UnityEngine;

public class MonsterGroundBehavior : MonsterBehavior
{
    public enum BehaviorState
    {
        Idle,
        Walking,
        Jumping
    }

    public float JumpChance = 0.25f;
    public float NoIdleChance = 0.2f;
    public FloatRange IdleTime = new FloatRange(0.5f, 3f);
    public FloatRange WalkingTime = new FloatRange(0.5f, 2f);
    public FloatRange MovementSpeed = new FloatRange(60, 80);
    public FloatRange JumpHorizontalSpeed = new FloatRange(0, 80);
    public FloatRange JumpVerticalSpeed = new FloatRange(240, 300);
    private StateMachine<BehaviorState> state = new StateMachine<BehaviorState>();
    private Vector2 velocity;
    private float horizontalTargetVelocity;
    private float jumpOffsetTimer;
    private float jumpOffset;

    private void Awake()
    {
        monster = GetComponent<Monster>();
        state.GetState(BehaviorState.Idle).UpdateFunction = UpdateIdle;
        state.GetState(BehaviorState.Walking).UpdateFunction = UpdateWalking;
        state.GetState(BehaviorState.Jumping).UpdateFunction = UpdateJumping;
        PhysObject = gameObject.AddComponent<PhysicalObject>();
    }

    private void Update()
    {
        if (!NeedsMonsterBehavior())
            return;
        state.Update();
        float deltaTime = Mathf.Min(Time.deltaTime, 0.1f);

        // Horizontal speed changes by at most 1000 × deltaTime toward the target, and falling
        // speed is capped at MaxFallingSpeed.
        velocity.x += Mathf.Sign(horizontalTargetVelocity - velocity.x) * Mathf.Min(Mathf.Abs(horizontalTargetVelocity - velocity.x), 1000f * deltaTime);
        velocity.y = Mathf.Max(velocity.y - PlayerController.Instance.Physics.Gravity * deltaTime, -PlayerController.Instance.Physics.MaxFallingSpeed);
        if (velocity != Vector2.zero)
        {
            // Facing follows the sign of the horizontal velocity.
            monster.SetDirection((int)Mathf.Sign(velocity.x));
            PhysObject.UpdateRaycastOrigins();
            PhysObject.ResetCollisions();
            PhysObject.Move(ref velocity, deltaTime, Vector2.zero);
            PhysObject.RealPosition = Utils.VectorChangeX(PhysObject.RealPosition, Mathf.Clamp(PhysObject.RealPosition.x, 0, PlayerController.Instance.Minimap.CurrentEntry.MapData.Size.x * 30 * 16 - 16));
            Vector3 pos = new Vector3(Mathf.RoundToInt(PhysObject.RealPosition.x), Mathf.RoundToInt(PhysObject.RealPosition.y), PhysObject.RealPosition.z);
            // The rounded hop offset raises only the transform, not PhysObject.RealPosition.
            transform.position = pos + Vector3.up * Mathf.RoundToInt(jumpOffset);
        }
    }

    private void StartIdle()
    {
        monster.PlayAnimation("idle");
        horizontalTargetVelocity = 0;
        state.SetState(BehaviorState.Idle, IdleTime.Random());
    }

    private void StartWalking()
    {
        monster.PlayAnimation("startWalk");
        horizontalTargetVelocity = MovementSpeed.Random() * monster.Direction;
        state.SetState(BehaviorState.Walking, WalkingTime.Random());
    }

    private void StartJump()
    {
        float horizontalSpeed = JumpHorizontalSpeed.Random();
        // Turns inward when a jump of half the horizontal speed could cross the edge; with a speed
        // of 80, that means within 40 units of it.
        if (transform.position.x < BoundsRangeLeft + horizontalSpeed / 2)
        {
            monster.SetDirection(1);
        }
        else if (transform.position.x > BoundsRangeRight - horizontalSpeed / 2)
        {
            monster.SetDirection(-1);
        }
        velocity.x = horizontalSpeed * monster.Direction;
        horizontalTargetVelocity = velocity.x;
        monster.PlayAnimation("jump");
        velocity.y = JumpVerticalSpeed.Random();
        // A duration of 0 is used because the jump ends on landing in UpdateJumping, not on a
        // timer.
        state.SetState(BehaviorState.Jumping, 0f);
    }

    private void DetermineDirection()
    {
        // Even chance of either direction, forced inward when outside the bounds.
        int direction = (UnityEngine.Random.Range(0f, 1f) > 0.5f ? -1 : 1);
        if (transform.position.x < BoundsRangeLeft)
        {
            direction = 1;
        }
        else if (transform.position.x > BoundsRangeRight)
        {
            direction = -1;
        }
        monster.SetDirection(direction);
    }

    private void UpdateIdle()
    {
        if (state.GetTimePassedInPercent() >= 1)
        {
            DetermineDirection();
            if (UnityEngine.Random.Range(0f, 1f) < JumpChance)
            {
                StartJump();
            }
            else
            {
                StartWalking();
            }
        }
    }

    private void UpdateWalking()
    {
        if (monster.JumpOffset > 0)
        {
            // Hop cycle: the phase is the timer divided by JumpFrequence and wraps at 1.
            jumpOffsetTimer += Mathf.Min(0.1f, Time.deltaTime);
            float jumpOffset = jumpOffsetTimer / monster.JumpFrequence;
            if (jumpOffset > 1)
            {
                jumpOffset -= 1;
                jumpOffsetTimer -= monster.JumpFrequence;
            }
            // The first 80% of the cycle is a parabola from 0 up to JumpOffset and back down; the
            // rest stays on the ground. Phase 0.4 gives 1 − 0² = full height, and phase 0.2 gives
            // 0.75 of it.
            if (jumpOffset < 0.8f)
            {
                jumpOffset /= 0.8f;
                this.jumpOffset = monster.JumpOffset * (1 - Mathf.Pow(jumpOffset * 2 - 1, 2));
            }
            else
            {
                this.jumpOffset = 0;
            }
        }
        if ((transform.position.x < BoundsRangeLeft && monster.Direction == -1) || (transform.position.x > BoundsRangeRight && monster.Direction == 1) ||
            state.GetTimePassedInPercent() >= 1)
        {
            // This reads the field, so the state only changes while the hop is on the ground.
            if (jumpOffset == 0)
            {
                if (UnityEngine.Random.Range(0f, 1f) < NoIdleChance)
                {
                    int oldDirection = monster.Direction;
                    DetermineDirection();
                    // A jump is possible only when the direction did not change; otherwise the
                    // monster walks.
                    if (oldDirection == monster.Direction && UnityEngine.Random.Range(0f, 1f) < JumpChance)
                    {
                        StartJump();
                    }
                    else
                    {
                        StartWalking();
                    }
                }
                else
                {
                    StartIdle();
                }
            }
        }
    }

    private void UpdateJumping()
    {
        // Switches to the falling clip once, on the first frame of descent.
        if (velocity.y < 0 && monster.Animator.CurrentClip.name == "jump")
        {
            monster.PlayAnimation("startFalling");
        }
        if (PhysObject.Collisions.below)
        {
            StartIdle();
        }
    }
}
