/*
 * Drives a companion sprite that trails the player. Each RecordFrame call stores airborne
 * stretches of the passed position as jump records, then steps a state machine (Idle, Following,
 * DashingForAttack, UsingExploreAction) that walks, flies or replays the oldest jump toward the
 * player. Speed scales with distance and is eased by Acceleration; walking snaps to raycast ground
 * and may add a periodic hop. Attack dashes and explore actions hand control to the monster's
 * ExploreAbility component. SetVisible, ForcePosition and SwitchMonster handle fading, a temporary
 * familiar and swapped visuals, with NextMonster applied when the follower reappears.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayerFollower : MonoBehaviour {

	/// <summary>
	/// Distance between the follower's last logical position and the passed position. Below Min it
	/// stops; above Max, or lagging beyond Min + 10 for over 0.5 s, it starts following.
	/// </summary>
	public FloatRange PlayerDistanceRange = new FloatRange(32, 80);
	/// <summary>
	/// Target speed is mapped linearly from PlayerDistanceRange. At distance 32 it is 100, at 56 it
	/// is 135 and at 128 it is 240, since only zero clamps it. Max also caps vertical ground
	/// snapping per second.
	/// </summary>
	public FloatRange SpeedDistanceScaling = new FloatRange(100, 170);
	/// <summary>
	/// Largest change of currentSpeed per second; at 750, going from 0 to 135 takes 0.18 s.
	/// </summary>
	public float Acceleration = 750;
	/// <summary>
	/// Seconds the dash from beforeAttackPosition to attackPosition lasts before the explore action
	/// starts.
	/// </summary>
	public float DashingForAttackTime = 0.1f;
    public tk2dBaseSprite Sprite;
    public tk2dSpriteAnimator Animator;
    public Monster Monster { get; set; }
    public int Direction { get; protected set; }
    public bool UsedActionInAir { get; set; }

    /// <summary>
    /// One sample of a recorded jump. dTime is the time until the next sample and is back-filled
    /// when that sample arrives, so the newest sample holds 0.
    /// </summary>
    protected struct JumpFrameData {
        public Vector3 Position;
        public float dTime;
    }

    protected class JumpRecord {
        public List<JumpFrameData> Frames = new List<JumpFrameData>();
    }
    
    /// <summary>
    /// Jumps in FIFO order; the walking follower starts replaying index 0 on reaching its first
    /// sample's x.
    /// </summary>
    protected List<JumpRecord> jumpRecords = new List<JumpRecord>();
    /// <summary>
    /// Jump still being recorded; null while the recorded position is grounded.
    /// </summary>
    protected JumpRecord currentJumpRecord = null;
    /// <summary>
    /// Jump the follower is replaying; null while walking or flying.
    /// </summary>
    protected JumpRecord currentFollowerJump = null;
    /// <summary>
    /// Time already spent inside the current replay frame.
    /// </summary>
    protected float currentDelta = 0;
    protected int currentJumpFrame = 0;
    /// <summary>
    /// While set by ForcePosition, RecordFrame does no movement at all.
    /// </summary>
    protected bool forcePosition = false;
    /// <summary>
    /// Keeps ClearForcedPosition from starting a second release timer before the first one ends.
    /// </summary>
    protected bool isClearingForcePosition = false;
    protected Monster beforeForcePositionMonster;
    protected MonsterVisuals visuals;

     public enum FollowerState { Idle, Following, DashingForAttack, UsingExploreAction }
	public FollowerState State { get; protected set; }
    public Monster NextMonster { get; set; }

    /// <summary>
    /// Time since the last reset. Drives the dash interpolation and the flying wave, and is reset
    /// by Clear, hiding, dash start and action start.
    /// </summary>
    public float DTimeAcc { get; set; }
    public bool RidingBeforeCombat { get; set; }
    public float GhostFormTimer { get; set; }
    public bool StartedGhostFormEndAnim { get; set; }
    /// <summary>
    /// How long the idle follower has been more than PlayerDistanceRange.Min + 10 away.
    /// </summary>
    protected float notFollowingTime = 0;
    protected Vector3 lastPosition;
    protected Vector3 lastRecordPosition;
    protected float lastDTime = 0;
    protected float currentSpeed = 0;
    protected float targetSpeed;
    protected float jumpTimer = 0;
    protected bool isVisible = true;
    protected Vector3 beforeAttackPosition;
    protected Vector3 attackPosition;
    protected bool isFadingOut = false;

    /// <summary>
    /// Grounded player or an air-capable ability, no dash or action running, no action used since
    /// the last grounded frame, water rules met, and the ability's own check.
    /// </summary>
    public bool CanUseAction() {
        ExploreAbility exploreAbility = Monster.ExploreAction.GetComponent<ExploreAbility>();
        bool canBeUsed = PlayerController.Instance.Physics.Collisions.below || exploreAbility.CanUseInAir();
        return !IsAttacking() && !UsedActionInAir && canBeUsed && CheckAllowedWater(exploreAbility) && exploreAbility.CanBeUsed();
    }

    public bool IsAttacking() {
        return (State == FollowerState.DashingForAttack || State == FollowerState.UsingExploreAction);
    }

    #region Record Player movement

    void Awake() {

        // MonsterVisuals lives on the sprite object and is rebuilt by SetVisuals for each monster.
        visuals = Sprite.gameObject.AddComponent<MonsterVisuals>();
        Animator.AnimationCompleted += OnAnimationCompleted;
    }

    /// <summary>
    /// The intro clips hand over to their loops once they finish.
    /// </summary>
    void OnAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
        if (clip.name == "startFalling") {
            PlayAnimation("falling");
        } else if (clip.name == "startWalk") {
            PlayAnimation("walk");
        }
    }

    public void RecordFrame(Vector3 position, bool isGrounded) {
        
        // A record is queued on the first airborne frame, not on landing, so the follower can
        // begin replaying before the player touches down.
        if (currentJumpRecord == null && !isGrounded) { // we just started a new jump
            currentJumpRecord = new JumpRecord();
            currentJumpRecord.Frames.Add(new JumpFrameData { Position = position, dTime = 0 });
            jumpRecords.Add(currentJumpRecord);
        } 
        // Reappearing waits until the recorded position is grounded; a queued monster swap is
        // applied first so the new visuals are the ones that fade in.
        if (isGrounded && !isVisible) {
            if (NextMonster !=  null) {
                SetVisuals(NextMonster);
                NextMonster = null;
            }
            SetVisible(true);
        }
        lastRecordPosition = position;
        if (currentJumpRecord != null) {
            // Back-fills the previous sample's dTime with this frame's delta, then appends this
            // position with dTime 0. The struct is a copy, so it must be written back into the
            // list.
            var lastFrameData = currentJumpRecord.Frames[currentJumpRecord.Frames.Count - 1];
            lastFrameData.dTime = Time.deltaTime;
            currentJumpRecord.Frames[currentJumpRecord.Frames.Count - 1] = lastFrameData;
            currentJumpRecord.Frames.Add(new JumpFrameData { Position = position, dTime = 0 });
            // Landing closes the record; very short hops are dropped from the queue.
            if (isGrounded) {   // we just landed
                CheckIfJumpIsRedundant(currentJumpRecord);
                currentJumpRecord = null;
            }
        }
        DTimeAcc += Time.deltaTime;
        if (isGrounded) {
            // Touching ground re-enables the air action and ends actions flagged to stop on
            // landing.
            UsedActionInAir = false;
            if (State == FollowerState.UsingExploreAction && Monster.ExploreAction.GetComponent<ExploreAbility>().EndActionOnGrounded) {
                Monster.ExploreAction.GetComponent<ExploreAbility>().FinishAction();
                State = FollowerState.Idle;
            }
        }
        if (!forcePosition) {
            float distance = Vector3.Distance(lastPosition, position);
            if (State == FollowerState.UsingExploreAction) {
                UpdateExploreAction();
            } else if (State == FollowerState.DashingForAttack) {
                ProgressDashMovement();
            } else if (State == FollowerState.Following) {

                targetSpeed = Mathf.Max(0,
                    SpeedDistanceScaling.Min + (SpeedDistanceScaling.Max - SpeedDistanceScaling.Min) * (distance - PlayerDistanceRange.Min) / (PlayerDistanceRange.Max - PlayerDistanceRange.Min));
                // currentSpeed moves toward targetSpeed by at most Acceleration * deltaTime
                // without overshooting. From 100 toward 135 at 60 fps, it becomes 112.5.
                currentSpeed += Mathf.Sign(targetSpeed - currentSpeed) * Mathf.Min(Mathf.Abs(targetSpeed - currentSpeed), Acceleration * Time.deltaTime);
                // Hiding and showing at once makes SetVisible respawn the follower beside the
                // player, freeing it from the wall.
                if (isGrounded && IsInsideWall()) {
                    SetVisible(false);
                    SetVisible(true);
                } else if (Monster.IsFlying() || currentFollowerJump == null) {
                    if (Monster.IsFlying()) {
                        ProgressFlyingMovement();
                    } else {
                        ProgressGroundMovement();
                    }
                    if (distance < PlayerDistanceRange.Min) {
                        State = FollowerState.Idle;
                        PlayAnimation("idle");
                    }
                } else {
                    currentDelta += Time.deltaTime;
                    ProgressJumpMovement();
                }
            } else {
                // Idle re-applies the last logical position each frame, so the flying wave and
                // rounding stay current. The follower faces the player unless within one unit
                // horizontally.
                SetPosition(lastPosition);

                float relativeDirection = Mathf.Sign(PlayerController.Instance.PlayerPosition.x - transform.position.x);
                float distanceToPlayer = Mathf.Abs(PlayerController.Instance.PlayerPosition.x - transform.position.x);
                if (relativeDirection != 0 && distanceToPlayer >= 1) {
                    SetDirection(relativeDirection);
                }
                if (distance > PlayerDistanceRange.Min + 10) {
                    notFollowingTime += Time.deltaTime;
                } else {
                    notFollowingTime = 0;
                }
                if (distance > PlayerDistanceRange.Max || notFollowingTime > 0.5f) {
                    StartFollowing();
                    currentSpeed = 0;
                    notFollowingTime = 0;
                }
            }
        } else if (GameStateManager.Instance.IsExploring()) {
            ClearForcedPosition();
        }
        if (PlayerController.Instance.GhostForm) {
            // Ghost form ends at once if the current monster's action is not an
            // AvoidMonstersAbility.
            var buff = Monster.ExploreAction.GetComponent<AvoidMonstersAbility>();
            if (buff == null) {
                EndGhostform();
                return;
            }
            GhostFormTimer += Time.deltaTime;
            // The colour fade back to gray starts one second before the duration ends, only once
            // per ghost form.
            if (GhostFormTimer > buff.GhostFormDuration - 1 && !StartedGhostFormEndAnim) {
                StartedGhostFormEndAnim = true;
                ColorTween.StartTween(PlayerController.Instance.gameObject, buff.GhostFormColor, GameDefines.Gray, 1, ColorTween.Type.Linear, 0);
            }
            if (GhostFormTimer >= buff.GhostFormDuration) {
                EndGhostform();
            }
        }
    }

    public void EndGhostform() {
        PlayerController.Instance.GhostForm = false;
        ColorTween.EndTween(PlayerController.Instance.gameObject);
        PlayerController.Instance.Sprite.color = GameDefines.Gray;
    }

    void StartFollowing() {
        State = FollowerState.Following;
        PlayAnimation("startWalk");
    }

    /// <summary>
    /// Walkers head for the start of the oldest queued jump, otherwise for the player's feet: half
    /// the player sprite's height below its position, rounded.
    /// </summary>
    Vector3 GetFollowerTarget() {
        if (jumpRecords.Count > 0) {
            return jumpRecords[0].Frames[0].Position;
        } else {
            return PlayerController.Instance.PlayerPosition + Vector3.down * Mathf.RoundToInt(PlayerController.Instance.Sprite.GetUntrimmedBounds().size.y / 2f);
        }
    }

    /// <summary>
    /// A jump ending within 20 units horizontally and 8 vertically of its start is removed from the
    /// queue. The one being replayed is kept, because removing it would not stop the replay.
    /// </summary>
    void CheckIfJumpIsRedundant(JumpRecord jumpRecord) {
        if (jumpRecord == currentFollowerJump) {
            return;
        }
        var start = jumpRecord.Frames[0].Position;
        var end = jumpRecord.Frames[jumpRecord.Frames.Count - 1].Position;
        if (Mathf.Abs(start.x - end.x) < 20 && Mathf.Abs(start.y - end.y) < 8) {
            jumpRecords.Remove(jumpRecord);
        }
    }

    /// <summary>
    /// Replays at the recorded timing. With dTimes of 0.016 and currentDelta 0.02, the frame
    /// advances once, leaving 0.004, and the position is 25% of the way to the next sample.
    /// </summary>
    void ProgressJumpMovement() {

        while (currentJumpFrame < currentFollowerJump.Frames.Count && currentDelta > currentFollowerJump.Frames[currentJumpFrame].dTime) {
            currentDelta -= currentFollowerJump.Frames[currentJumpFrame].dTime;
            currentJumpFrame++;
        }
        // The replay ends at the second-to-last sample: it snaps to the final sample, plays the
        // landing sound and dust, then idles if close or resumes walking.
        if (currentJumpFrame >= currentFollowerJump.Frames.Count - 1) {
            if (Vector3.Distance(transform.position, PlayerController.Instance.PlayerPosition) < PlayerDistanceRange.Min) {
                State = FollowerState.Idle;
                PlayAnimation("idle");
            } else {
                PlayAnimation("startWalk");
            }
            
            SetPosition(currentFollowerJump.Frames[currentFollowerJump.Frames.Count - 1].Position);
            GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXLanding, 1, 1);
            Transform landTransform = (Instantiate(PlayerController.Instance.LandingParticleEffect) as GameObject).transform;
            // Dust is placed near the sprite's bottom edge, slightly toward the camera.
            landTransform.position = transform.position + Vector3.down * Mathf.RoundToInt(Sprite.GetUntrimmedBounds().size.y / 2f - 3) + Vector3.back * 0.06f;
            currentFollowerJump = null;
            jumpTimer = 0;
            return;
        }
        var startPosition = currentFollowerJump.Frames[currentJumpFrame].Position;
        var nextPosition = currentFollowerJump.Frames[currentJumpFrame + 1].Position;
        SetPosition(startPosition + (nextPosition - startPosition) * currentDelta / currentFollowerJump.Frames[currentJumpFrame].dTime) ;

        float dX = nextPosition.x - startPosition.x;
        float direction = Mathf.Sign(dX);
        // Facing changes only when horizontal speed exceeds 10 units per second, so near-vertical
        // segments keep the old facing.
        if (Mathf.Abs(dX) / currentFollowerJump.Frames[currentJumpFrame].dTime > 10) {
            SetDirection(direction);
        }
        float dY = nextPosition.y - startPosition.y;
        // Switches between jump and fall clips as the recorded path changes vertical direction.
        if (Animator.CurrentClip.name == "jump" && dY < 0) {
            PlayAnimation("startFalling");
        } else if (Animator.CurrentClip.name == "startFalling" || Animator.CurrentClip.name == "falling") {
            if (dY > 0) {
                PlayAnimation("jump");
            }
        }
    }

    /// <summary>
    /// The ability advances itself; once finished, the follower resumes following if a replay is
    /// pending, else idles.
    /// </summary>
    void UpdateExploreAction() {
		Monster.ExploreAction.GetComponent<ExploreAbility>().UpdateAction();
        if (Monster.ExploreAction.GetComponent<ExploreAbility>().IsFinished()) {
            Monster.ExploreAction.GetComponent<ExploreAbility>().FinishAction();
            if (currentFollowerJump != null) {
                StartFollowing();
            } else {
                State = FollowerState.Idle;
                PlayAnimation("idle");
            }
        }
    }

    /// <summary>
    /// Forwarded only while an action runs, so abilities can react to the player's jump.
    /// </summary>
    public void OnPlayerJump() {
        if (Monster == null) {
            return;
        }
        if (State == FollowerState.UsingExploreAction) {
            Monster.ExploreAction.GetComponent<ExploreAbility>().OnPlayerJump();
        }
    }

    /// <summary>
    /// Ends any running action and removes its leftovers. A dashing or acting follower returns to
    /// Following, and ghost form always ends.
    /// </summary>
    public void CancelExploreAction() {
        if (Monster == null) {
            return;
        }
        if (State == FollowerState.UsingExploreAction) {
            Monster.ExploreAction.GetComponent<ExploreAbility>().FinishAction();
        }
        Monster.ExploreAction.GetComponent<ExploreAbility>().RemoveRemainings();
        if (State != FollowerState.Idle && State != FollowerState.Following) {
            StartFollowing();
        }
        EndGhostform();
    }

    void ProgressDashMovement() {
        // DTimeAcc is reset when the dash starts, so 0.05 s into a 0.1 s dash puts the follower
        // halfway.
        var t = Mathf.Clamp01(DTimeAcc / DashingForAttackTime);
        SetPosition(beforeAttackPosition + (attackPosition - beforeAttackPosition) * t);
        if (t >= 1) {
            var ability = Monster.ExploreAction.GetComponent<ExploreAbility>();
            // On arrival the action starts only if the water rules still allow it, else everything
            // is cancelled.
            if (CheckAllowedWater(ability)) {
                State = FollowerState.UsingExploreAction;
                ability.StartAction();
                UsedActionInAir = true;
                DTimeAcc = 0;
            } else {
                CancelExploreAction();
            }
        }
    }

    void ProgressFlyingMovement() {
        // Flyers head straight for the player position, not the feet or queued jumps.
        Vector3 movement = PlayerController.Instance.PlayerPosition - lastPosition;
        movement.Normalize();
        Vector3 nextPosition = lastPosition + movement * Time.deltaTime * currentSpeed;
        float direction = Mathf.Sign(nextPosition.x - lastPosition.x);
        SetPosition(nextPosition);
        SetDirection(direction);
    }

    void ProgressGroundMovement() {
        Vector3 target = GetFollowerTarget();
        float relativeDirection = Mathf.Sign(target.x - transform.position.x);
        float distanceToPlayer = Mathf.Abs(transform.position.x - target.x);
        float dX = currentSpeed * Time.deltaTime;
        float jumpOffsetY = 0; 
        // When this frame's step would pass the target x and a jump is queued, replay of that jump
        // begins from its first sample instead of walking.
        if (dX > distanceToPlayer && jumpRecords.Count > 0) {
            
            currentFollowerJump = jumpRecords[0];
            jumpRecords.RemoveAt(0);
            currentJumpFrame = 0;
            currentDelta = 0;
            PlayAnimation("jump");
            SetPosition(currentFollowerJump.Frames[0].Position);
            return;
        } else {
            var newPosition = lastPosition + Vector3.right * dX * relativeDirection;
            // Ground-bound walkers probe for ground at both edges of the player's collider width
            // and ease toward the higher hit, at most SpeedDistanceScaling.Max units per second.
            // With no ground under either edge, the follower fades out.
            if (Monster.FlyingOffset == 0) { // check if the follower is above ground and adapt offset
                var rightCast = Utils.CheckForGround(newPosition + Vector3.right * PlayerController.Instance.Physics.PhysObject.Collider.size.x / 2, 16, 256);
                var leftCast = Utils.CheckForGround(newPosition - Vector3.right * PlayerController.Instance.Physics.PhysObject.Collider.size.x / 2, 16, 256);
                float targetYPosition = newPosition.y;
                if (rightCast && leftCast) {
                    targetYPosition = Mathf.Max(rightCast.point.y, leftCast.point.y);
                } else if (rightCast) {
                    targetYPosition = rightCast.point.y;
                } else if (leftCast) {
                    targetYPosition = leftCast.point.y;
                } else {
                    SetVisible(false, true);
                    return;
                }
                float deltaY = targetYPosition - newPosition.y;
                newPosition.y += Mathf.Sign(deltaY) * Mathf.Min(Mathf.Abs(deltaY), SpeedDistanceScaling.Max * Time.deltaTime);
            }
            // A hop repeats every JumpFrequence seconds, following 1 - (2t - 1)^2 over the first
            // 80% of the cycle. At 40% of the cycle, t becomes 0.5 and the offset is the full
            // JumpOffset; the last 20% stays grounded.
            if (Monster.JumpOffset > 0) {
                jumpTimer += Time.deltaTime;
                var t = jumpTimer / Monster.JumpFrequence;
                if (t > 1) {
                    t--;
                    jumpTimer -= Monster.JumpFrequence;
                }
                if (t < 0.8f) {
                    t = t / 0.8f;
                    jumpOffsetY = Monster.JumpOffset * (1 - Mathf.Pow(t * 2 - 1, 2));
                }
            }
            var direction = Mathf.Sign(newPosition.x - lastPosition.x);
            SetDirection(direction);
            SetPosition(newPosition, jumpOffsetY);
        }
    }

    public void SetPosition(Vector3 position, float jumpOffset = 0) {
        // lastPosition keeps the unrounded feet position used by movement. The transform gets
        // whole-unit x and y, raised by flying offset, half the sprite height and any hop.
        lastPosition = position;
        position.x = Mathf.RoundToInt(position.x);
        position.y = Mathf.RoundToInt(position.y + GetFlyingOffset() + Sprite.GetUntrimmedBounds().size.y / 2f + jumpOffset);
        if (!PlayerController.Instance.Physics.IsLifted) {
            // z sits 0.05 above the player's local z except while the player is lifted.
            position.z = PlayerController.Instance.transform.localPosition.z + 0.05f;
        }
        transform.position = position;
    }

    public void SetDirection(float direction) {
        // Zero is ignored so a pure vertical move keeps the facing; otherwise localScale.x mirrors
        // the sprite.
        if (direction != 0) {
            Direction = (int)direction;
            transform.localScale = new Vector3(direction, 1, 1);
        }
    }

    public void PlayAnimation(string animationName) {
        // Grounded-flying monsters always show the flying clip. Missing clips fall back from
        // startFalling to falling, attackFast to attack, and startWalk to walk to idle; any other
        // missing name plays nothing.
        if (Monster.FlyingGroundedMonster) {
            Animator.Play("flying");
            return;
        }
        if (Animator.GetClipByName(animationName) != null) {
            Animator.Play(animationName);
            return;
        }
        if (animationName == "startFalling") {
            PlayAnimation("falling");
        } else if (animationName == "attackFast") {
            PlayAnimation("attack");
        } else if (animationName == "startWalk") {
            PlayAnimation("walk");
        } else if (animationName == "walk") {
            PlayAnimation("idle");
        }
    }

    public int GetFlyingOffset() {
        if (Monster.FlyingOffset > 0) {
            // The wave sin(2 * DTimeAcc) * 7 + 7 spans 0 to 14, so a FlyingOffset of 20 bobs
            // between 20 and 34.
            float wave = Monster.FlyingWaveMovement ? Mathf.Sin(DTimeAcc * 2) * 7 + 7 : 0;
            return Mathf.RoundToInt(Monster.FlyingOffset + wave);
        }
        return 0;
    }

    public void Pause() {
        Animator.Pause();
        foreach (var particleEffect in visuals.ParticleEffects) {
            particleEffect.Pause();
        }
    }

    public void Unpause() {
        Animator.Resume();
        foreach (var particleEffect in visuals.ParticleEffects) {
            particleEffect.Play();
        }
    }

    public void StartAttackAction() {
        // A hidden or still-fading follower is brought back first, with any queued monster swapped
        // in.
        if (!isVisible || isFadingOut) {            
            if (NextMonster != null) {
                Timer.ExecuteTimers(gameObject);    // force early execution of the timers
                SetVisuals(NextMonster);
                NextMonster = null;
            }
            SetVisible(true);
        }
        
        this.State = FollowerState.DashingForAttack;
        DTimeAcc = 0;
        beforeAttackPosition = lastPosition;
        SetDirection(PlayerController.Instance.Direction);
        PlayAnimation("jump");
        currentFollowerJump = null;
        // Queued jumps are discarded so the follower does not replay old paths after the action.
        jumpRecords.Clear();
        currentJumpFrame = 0;
        currentDelta = 0;       

        
        Vector3 playerOffset = Vector3.down * Mathf.RoundToInt(PlayerController.Instance.Sprite.GetUntrimmedBounds().size.y / 2f);
        // The dash target is the player's feet plus the ability's own offset.
        attackPosition = PlayerController.Instance.PlayerPosition + playerOffset + Monster.ExploreAction.GetComponent<ExploreAbility>().GetPlayerOffset();
    }

    /// <summary>
    /// Swaps in the player's Familiar visuals at a fixed facing and spot, snapped to ground when
    /// found. The earlier Monster is kept for ClearForcedPosition.
    /// </summary>
    public void ForcePosition(Vector3 forcedPosition, int forceDirection) {
        forcePosition = true;
        SetVisible(false);
        beforeForcePositionMonster = Monster;
        SetVisuals(PlayerController.Instance.Monsters.Familiar);
        SetVisible(true);
        SetDirection(forceDirection);
        PlayAnimation("idle");
        var raycast = Utils.CheckForGround(forcedPosition, 32, 256);
        if (raycast) {
            SetPosition(new Vector3(raycast.point.x, raycast.point.y, forcedPosition.z + 0.05f));
        } else {
            SetPosition(forcedPosition);
        }
    }

    /// <summary>
    /// Fades out and queues the earlier monster as NextMonster for the next reappearance. After 0.2
    /// s, a timer lets RecordFrame move the follower again.
    /// </summary>
    public void ClearForcedPosition() {
        if (forcePosition && !isClearingForcePosition) {
            isClearingForcePosition = true;
            SetVisible(false, true);
            NextMonster = beforeForcePositionMonster;
            beforeForcePositionMonster = null;
            Timer.StartTimer(gameObject, 0.2f, UnsetForcedPosition);
        }
    }

    /// <summary>
    /// Resets movement and replay state to Idle facing right; forced-position state survives unless
    /// clearForcePosition is true.
    /// </summary>
    public void Clear(bool clearForcePosition = false) {
        jumpRecords.Clear();
        currentJumpRecord = null;
        currentFollowerJump = null;
        currentJumpFrame = 0;
        currentDelta = 0;
        NextMonster = null;
        DTimeAcc = 0;
        notFollowingTime = 0;
        State = FollowerState.Idle;
        currentSpeed = 0;
        jumpTimer = 0;
        SetDirection(1);
        if (clearForcePosition) {
            forcePosition = false;
            beforeForcePositionMonster = null;
        }
    }
    void UnsetForcedPosition() {
        forcePosition = false;
        isClearingForcePosition = false;
    }

    public void LeaveMap() {

        // An action whose EndOnTransition is false keeps running, and the follower is left
        // untouched across the transition.
        if (State == FollowerState.UsingExploreAction && !Monster.ExploreAction.GetComponent<ExploreAbility>().EndOnTransition()) {
            return;
        }
        Clear();
        SetVisible(false);
    }

    public void StartCombat() {
        Clear(clearForcePosition: true);
        // Combat clears forced mode too and drops the player's lifted flag before hiding.
        PlayerController.Instance.Physics.IsLifted = false;
        SetVisible(false);
    }

    /// <summary>
    /// Showing runs Clear and places the follower 32 units behind the player if ground there is
    /// within 10 units of the feet and not inside a wall, else at the feet; then it fades in over
    /// 0.2 s. Hiding either fades over 0.2 s, with isVisible cleared later by FinishFadeout, or
    /// hides at once and clears particles. A fading follower still counts as visible.
    /// </summary>
    public void SetVisible(bool isVisible, bool fadeout = false) {
        if (this.isVisible != isVisible) {
            if (isVisible) {
                Clear();
                Monster.FlyingGroundedMonster = false;
                var origin = PlayerController.Instance.PlayerPosition + Vector3.down * Mathf.RoundToInt(PlayerController.Instance.Sprite.GetUntrimmedBounds().size.y / 2f);
                var target = origin + Vector3.left * PlayerController.Instance.Direction * 32;
                var raycast = Utils.CheckForGround(target, 16, 256);
                if (raycast && Mathf.Abs(raycast.point.y - origin.y) < 10) {
                    SetPosition(new Vector3(raycast.point.x, raycast.point.y, target.z));
                    if (IsInsideWall()) {
                        SetPosition(origin);
                    }
                } else {
                    SetPosition(origin);
                }
                PlayAnimation("idle");
                ColorTween.StartTween(gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.2f, ColorTween.Type.Linear, 0);
                foreach (var particleEffect in visuals.ParticleEffects) {
                    particleEffect.Play();
                }
                this.isVisible = true;
            } else {
                if (fadeout) {
                    ColorTween.StartTween(gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.2f, ColorTween.Type.Linear, 0);
                    Timer.StartTimer(gameObject, 0.2f, FinishFadeout);
                    isFadingOut = true;
                } else {
                    ColorTween.EndTween(gameObject);
                    Sprite.color = GameDefines.GrayZeroA;
                    this.isVisible = false;
                }
                foreach (var particleEffect in visuals.ParticleEffects) {
                    particleEffect.Stop();
                    if (!fadeout) {
                        particleEffect.Clear();
                    }
                }
                DTimeAcc = 0;
            }
        }
    }

    void FinishFadeout() {
        isVisible = false;
        isFadingOut = false;
    }

    bool CheckAllowedWater(ExploreAbility ability) {
        // The ability must permit the medium the player is currently in.
        bool playerIsInWater = PlayerController.Instance.IsInWater();
        return playerIsInWater && ability.CanUseInWater() || !playerIsInWater && ability.CanUseOutsideWater();
    }

    #endregion

    void Start() {
        // The follower survives scene loads and starts hidden until RecordFrame or an attack shows
        // it.
        DontDestroyOnLoad(gameObject);
        SetVisible(false);
    }

    /// <summary>
    /// Rebuilds MonsterVisuals and copies the monster's sprite and animation library. The current
    /// clip name is kept if the new library has it, else the follower idles.
    /// </summary>
    public void SetVisuals(Monster monster) {

        visuals.Cleanup();
        visuals.Init(monster, Animator);
        Monster = monster;
        Sprite.SetSprite(monster.Sprite.Collection, monster.Sprite.spriteId);
        Animator.Library = monster.Animator.Library;
        if (Animator.CurrentClip != null && Animator.GetClipByName(Animator.CurrentClip.name) != null) {
            PlayAnimation(Animator.CurrentClip.name);
        } else {
            PlayAnimation("idle");
        }
    }

    /// <summary>
    /// The new monster is only queued; it appears once the fade-out is done and the follower is
    /// shown again.
    /// </summary>
    public void SwitchMonster(Monster monster) {
        if (State == FollowerState.UsingExploreAction) {
            Monster.ExploreAction.GetComponent<ExploreAbility>().FinishAction();
        }
        Monster.ExploreAction.GetComponent<ExploreAbility>().RemoveRemainings();
        State = FollowerState.Idle;
        SetVisible(false, true);
        NextMonster = monster;
    }

    /// <summary>
    /// True only when the centre and points just inside each edge of the monster's bounds all lie
    /// in walls. No map or a flying monster counts as not inside.
    /// </summary>
    bool IsInsideWall() {
        if (CameraController.Instance.Map == null) {
            return false;
        }
        if (Monster.FlyingOffset > 0) {
            return false;
        }
        Vector3 center = GetCenterPosition();
        Rect bounds = Monster.GetBounds();
        var top = center + Vector3.up * (bounds.size.y / 2f - 0.1f);
        var bottom = center + Vector3.down * (bounds.size.y / 2f - 0.1f);
        var right = center + Vector3.right * (bounds.size.x / 2f - 0.1f);
        var left = center + Vector3.left * (bounds.size.x / 2f - 0.1f);
        if (Utils.IsInsideWall(center) && Utils.IsInsideWall(top) && Utils.IsInsideWall(bottom) && Utils.IsInsideWall(right) && Utils.IsInsideWall(left)) {
            return true;
        }
        return false;
    }

    public Vector3 GetCenterPosition() {
        // Adds the monster's own centre offset to the transform position.
        return transform.position + Monster.GetCenterOffset();
    }
}
