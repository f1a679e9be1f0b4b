/*
 * Integrates the player's velocity each frame and hands it to PhysObject for collision-resolved
 * movement. Move builds horizontal speed from input, then applies either swim motion or gravity
 * with a held-jump and double-jump scheme, applies and decays StreamVelocity, clamps X to the
 * current map and writes a rounded position to the transform. Collision flags read early in Move
 * are the previous call's results, because PhysObject clears and refills them only near the end.
 * velocity, StreamVelocity and the double-jump flag persist between calls and are written by
 * SaveGame and restored by LoadGame.
 */
using System;
using UnityEngine;

public class PlayerPhysics : MonoBehaviour
{
    [Header("References")]
    public LayerMask CollisionMask;
    public Vector2 SafeTreshhold;
    public PhysicalObject PhysObject;

    [Header("Movement Settings")]
    public float HorizontalAcceleration = 1000;

    public float HorizontalAirAcceleration = 500;
    public float SwimmingAcceleration = 1000;

    public float HorizontalDeceleration = 2000;
    public float SwimDeceleration = 500;
    public float SwimWaveVelocity = 10;

    public float HorizontalAirDeceleration = 800;

    public float MaxHorizontalVelocity = 120;
    public float MaxSwimmingVelocity = 150;

    public float Gravity = 500;
    public float JumpAcceleration = 1000;
    public float DoubleJumpAcceleration = 700;
    public float JumpKickAcceleration = 250;
    public float MaxFallingSpeed = 250;

    public float JumpApplyTime = 0.1F;

    protected Vector2 velocity;
    /// <summary>
    /// Seconds accumulated only while swimming without a jump press; it drives the bobbing sine
    /// wave.
    /// </summary>
    protected float dTimeAcc;
    public Vector2 Velocity
    {
        get { return velocity; }
        set { velocity = value; }
    }
    public Vector2 StreamVelocity { get; set; }

    public CollisionInfo Collisions
    {
        get { return PhysObject.Collisions; }
    }

    #region Properties

    public bool IsLifted { get; set; }
    public bool IsSwimming { get; set; }
    public bool IsRiding { get; set; }

    /// <summary>
    /// Zero means no jump is being extended; a positive value counts the seconds of held-jump boost
    /// already applied, up to JumpApplyTime.
    /// </summary>
    public float StartedJumpingTimer { get; protected set; }
    public bool DidDoubleJump { get; set; }

    public float VerticalSwimVelocity { get; set; }

    #endregion

    [Serializable]
    public struct CollisionInfo
    {
        public bool above, below;
        public bool left, right;

        public bool climbingSlope;
        public bool descendingSlope;

        public float slopeAngle, slopeAngleOld;
        public Vector3 velocityOld;

        /// <summary>
        /// Clears contact flags for a new collision pass; slopeAngle is shifted into slopeAngleOld
        /// so the previous slope stays readable, and velocityOld is left unchanged.
        /// </summary>
        public void Reset()
        {
            above = below = false;
            left = right = false;
            climbingSlope = false;
            descendingSlope = false;

            slopeAngleOld = slopeAngle;
            slopeAngle = 0;
        }
    }

    #region Methods

    public void Move(float deltaTime, int horizontalInput, int verticalInput, bool jumpDown, bool jumpContinuous)
    {
        if (GameStateManager.Instance.IsExploring())
        {
            PhysObject.HandleInsideWalls();
        }

        // Ground acceleration also applies for the frame after leaving the ground, through the
        // previous frame's contact flag.
        float accX = PhysObject.Collisions.below || PlayerController.Instance.OldCollisionBelow ? HorizontalAcceleration : HorizontalAirAcceleration;
        float accY = 0;
        float maxHorizontalVelocity = MaxHorizontalVelocity;

        // accY and the swim speed cap are set only inside this block, so while a vertical scene
        // change is being prepared velocity.x is kept and accY stays 0, which makes vertical swim
        // input change nothing.
        if (!GameStateManager.Instance.State.IsState(GameStateManager.GameStates.PreparingChangeScene) || PlayerController.Instance.TransitionDirection == EDirection.Right || PlayerController.Instance.TransitionDirection == EDirection.Left)
        {
            if (IsSwimming)
            {
                accX = SwimmingAcceleration;
                accY = SwimmingAcceleration;
                maxHorizontalVelocity = MaxSwimmingVelocity;
            }

            // Pressing against the current direction while grounded stops the player at once
            // instead of decelerating; Mathf.Sign gives ±1 here because velocity.x is nonzero.
            if (velocity.x != 0 && horizontalInput != Mathf.Sign(velocity.x) && horizontalInput != 0 && PhysObject.Collisions.below)
            {
                velocity.x = 0;
            }

            {
                float horizontalDeceleration = PhysObject.Collisions.below ? HorizontalDeceleration : HorizontalAirDeceleration;
                if (horizontalInput == -1)
                {
                    // Example: accX 1000 and deltaTime 0.016 change speed by 16 per frame, so
                    // reaching the 120 cap from rest takes about 8 frames.
                    velocity.x = Mathf.Max(velocity.x - accX * deltaTime, -maxHorizontalVelocity);
                }
                else if (horizontalInput == 1)
                {
                    velocity.x = Mathf.Min(velocity.x + accX * deltaTime, maxHorizontalVelocity);
                }
                else if (velocity.x > 0)
                {
                    // The result is clamped at 0 so deceleration cannot reverse the direction.
                    velocity.x = Mathf.Max(0, velocity.x - horizontalDeceleration * deltaTime);
                }
                else if (velocity.x < 0)
                {
                    velocity.x = Mathf.Min(0, velocity.x + horizontalDeceleration * deltaTime);
                }
            }
        }

        if (IsSwimming)
        {
            // A swim jump sets only the kick speed; the held-jump boost lives in the non-swim
            // branch and is not applied while swimming.
            if (jumpDown)
            {
                PlayerController.Instance.Follower.CancelExploreAction();
                velocity.y = JumpKickAcceleration;
                StartedJumpingTimer = 0.001F;
                PlayerController.Instance.PlayAnimation("jump");
            }
            else
            {
                if (verticalInput == -1)
                {
                    VerticalSwimVelocity = Mathf.Max(VerticalSwimVelocity - accY * deltaTime, -maxHorizontalVelocity);
                }
                else if (verticalInput == 1)
                {
                    VerticalSwimVelocity = Mathf.Min(VerticalSwimVelocity + accY * deltaTime, maxHorizontalVelocity);
                }
                else if (horizontalInput == 0)
                {
                    VerticalSwimVelocity = Mathf.Max(VerticalSwimVelocity - (accY / 3) * deltaTime, -maxHorizontalVelocity / 2F);
                }
                else if (velocity.y > 0)
                {
                    VerticalSwimVelocity = Mathf.Max(0, VerticalSwimVelocity - SwimDeceleration * deltaTime);
                }
                else if (velocity.y < 0)
                {
                    VerticalSwimVelocity = Mathf.Min(0, VerticalSwimVelocity + SwimDeceleration * deltaTime);
                }

                dTimeAcc += deltaTime;
                // Adds bobbing with amplitude SwimWaveVelocity and a period of about 1.57 s (2π /
                // 4).
                float verticalSwimAdjustment = Mathf.Sin(dTimeAcc * 4) * SwimWaveVelocity;
                velocity.y = VerticalSwimVelocity + verticalSwimAdjustment;

                // Outside water, or when less than half submerged, upward speed is cut to zero so
                // the player cannot rise above the surface.
                if (PlayerController.Instance.CurrentWater == null || !PlayerController.Instance.CurrentWater.IsPlayerHalfInWater())
                {
                    velocity.y = Mathf.Min(velocity.y, 0);
                }
            }
        }
        else
        {
            if (!IsLifted)
            {
                velocity.y = Mathf.Max(velocity.y - Gravity * deltaTime, -MaxFallingSpeed);
            }


            // A jump also starts the frame after leaving ground, but only while not rising. The
            // timer is set just above zero so the held-jump branch takes over on the following
            // frames.
            if (jumpDown && (PhysObject.Collisions.below || (PlayerController.Instance.OldCollisionBelow && velocity.y <= 0)))
            {
                velocity.y = JumpKickAcceleration;
                StartedJumpingTimer = 0.001F;

                PlayerController.Instance.PlayAnimation("jump");

                PlayerController.Instance.Follower.OnPlayerJump();
            }
            else if (jumpContinuous && StartedJumpingTimer > 0)
            {
                float jumpAcceleration = JumpAcceleration;
                // Holding jump adds JumpAcceleration for at most JumpApplyTime in total. Example:
                // a 0.1 s window with 0.016 s frames adds 16 speed per frame until the timer
                // reaches 0.1 and resets to 0, about 99 extra speed in all.
                float usedTime = Mathf.Min(deltaTime, JumpApplyTime - StartedJumpingTimer);
                velocity.y += jumpAcceleration * usedTime;

                StartedJumpingTimer += usedTime;
                if (StartedJumpingTimer >= JumpApplyTime)
                {
                    StartedJumpingTimer = 0;
                }
            }
            else if (jumpDown && PlayerController.Instance.Inventory.HasUniqueItem(EUniqueItemId.DoubleJumpBoots) && !DidDoubleJump)
            {
                if (IsLifted)
                {
                    PlayerController.Instance.Follower.CancelExploreAction();
                }
                // Keeps a quarter of upward speed and discards falling speed: 80 becomes 20 + 700,
                // while -100 becomes 0 + 700.
                velocity.y = Mathf.Max(0, velocity.y / 4F) + DoubleJumpAcceleration;


                PlayerController.Instance.PlayAnimation("jump");

                PlayerController.Instance.Follower.OnPlayerJump();

                DidDoubleJump = true;
            }
            else
            {
                // Releasing jump zeroes the timer, so an interrupted boost cannot resume.
                StartedJumpingTimer = 0;
            }
        }

        // Reads last frame's contact, since collisions are reset just below and refilled by
        // PhysObject.Move.
        if (PhysObject.Collisions.below)
        {
            DidDoubleJump = false;
        }
        PhysObject.UpdateRaycastOrigins();
        PhysObject.ResetCollisions();

        if (IsSwimming)
        {
            var swimmingAbility = PlayerController.Instance.Follower.Monster.ExploreAction.GetComponent<SwimmingAbility>();
            if (swimmingAbility != null && swimmingAbility.ResistsStreams)
            {
                StreamVelocity = Vector2.zero;
            }
        }
        PhysObject.Move(ref velocity, deltaTime, StreamVelocity);
        // Each axis of the stream push shrinks toward zero by 750 per second without changing
        // sign; x 100 with deltaTime 0.02 becomes 85.
        StreamVelocity = new Vector2(Mathf.Sign(StreamVelocity.x) * Mathf.Max(0, Mathf.Abs(StreamVelocity.x) - 750 * deltaTime),
            Mathf.Sign(StreamVelocity.y) * Mathf.Max(0, Mathf.Abs(StreamVelocity.y) - 750 * deltaTime));

        if (Collisions.below || Collisions.above)
        {
            VerticalSwimVelocity = 0;
        }

        if (PhysObject.Collisions.above)
        {
            // Hitting a ceiling ends the held-jump boost.
            StartedJumpingTimer = 0;
        }

        if (PlayerController.Instance.Minimap.CurrentEntry != null && !PlayerController.Instance.IsChangingScenesAnimation)
        {
            // Keeps X between 0 and Size.x*30*16-16, so Size.x 2 gives 944; skipped during the
            // scene-change animation or without a minimap entry.
            PhysObject.RealPosition = Utils.VectorChangeX(PhysObject.RealPosition, Mathf.Clamp(PhysObject.RealPosition.x, 0, PlayerController.Instance.Minimap.CurrentEntry.MapData.Size.x * 30 * 16 - 16));
        }

        var worldPosition = PhysObject.RealPosition + GetVisualOffset();
        // RealPosition keeps fractional precision; only the rendered transform is rounded to whole
        // units.
        var roundedWorldPosition = new Vector3(Mathf.RoundToInt(worldPosition.x), Mathf.RoundToInt(worldPosition.y), worldPosition.z);
        transform.position = roundedWorldPosition;
    }

    public Vector3 GetVisualOffset()
    {
        if (IsRiding)
        {
            // Requires a MountAbility on the follower monster's explore action whenever IsRiding
            // is set.
            return PlayerController.Instance.Follower.Monster.ExploreAction.GetComponent<MountAbility>().GetPlayerOffset();
        }
        else
        {
            return Vector3.zero;
        }
    }

    public void SaveGame(SaveGameData saveGameData)
    {
        saveGameData.Velocity = velocity;
        saveGameData.StreamVelocity = StreamVelocity;
        saveGameData.CollisionInfo = PhysObject.Collisions;
        saveGameData.UsedDoubleJump = DidDoubleJump;
    }

    public void LoadGame(SaveGameData saveGameData)
    {
        // Restores the four values SaveGame wrote; the jump timer, swim velocity and dTimeAcc keep
        // their current values.
        DidDoubleJump = saveGameData.UsedDoubleJump;
        velocity = saveGameData.Velocity;
        StreamVelocity = saveGameData.StreamVelocity;
        PhysObject.Collisions = saveGameData.CollisionInfo;
    }
    public void SetPlayerOnGround(Vector3 position)
    {
        // Searches for ground within 256 units; on a hit X and Y come from the hit point, with Y
        // raised so the collider's bottom rests on it, e.g. size.y 16 and offset.y 2 give hit.y +
        // 6. Without a hit the given position is used.
        RaycastHit2D hit = Utils.CheckForGround(position, 0F, 256F);
        if (hit.collider != null)
        {
            position = new Vector3(hit.point.x, hit.point.y + PlayerController.Instance.Physics.PhysObject.Collider.size.y / 2 - PlayerController.Instance.Physics.PhysObject.Collider.offset.y);
        }

        SetPlayerPosition(position);
    }
    public void SetPlayerPosition(Vector3 position, bool resetVelocity = true, float zOffset = 0)
    {
        // The incoming Z is always replaced by -0.08 plus zOffset; resetting StartFallingHeight
        // makes later falls count from the new position.
        position.z = -0.08F + zOffset;
        PlayerController.Instance.StartFallingHeight = position.y;
        PhysObject.SetPosition(position);

        if (resetVelocity)
            Velocity = Vector2.zero;
    }

    #endregion
}
