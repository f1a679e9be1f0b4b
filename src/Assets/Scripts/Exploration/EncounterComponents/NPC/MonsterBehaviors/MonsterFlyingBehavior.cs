/*
 * Drives a flying monster in exploration. It alternates between idle and moving states that set a
 * target velocity, then each frame eases the real velocity toward that target plus a sine bob and
 * moves through PhysicalObject inside the roaming bounds.
 */
using UnityEngine;

public class MonsterFlyingBehavior : MonsterBehavior 
{
    public enum BehaviorState
    {
        Idle,
        Moving
    }

    public float NoIdleChance = 0.6f;
    public FloatRange IdleTime = new FloatRange(0.5f, 3f);
    public FloatRange MovingTime = new FloatRange(0.5f, 2f);
    public FloatRange HorizontalMovementSpeed = new FloatRange(30, 80);
    public FloatRange VerticalMovementSpeed = new FloatRange(0, 50);
    private StateMachine<BehaviorState> state = new StateMachine<BehaviorState>();
    private Vector2 velocity;
    private Vector2 targetVelocity;
    private float dTimeAcc;
    private int verticalDirection;

    private void Awake()
    {
        monster = GetComponent<Monster>();
        state.GetState(BehaviorState.Idle).UpdateFunction = UpdateIdle;
        state.GetState(BehaviorState.Moving).UpdateFunction = UpdateMoving;
        PhysObject = gameObject.AddComponent<PhysicalObject>();
        // A random starting phase keeps different flyers from bobbing in sync.
        dTimeAcc = UnityEngine.Random.Range(0, 5);
    }

    private void Update()
    {
        if (!NeedsMonsterBehavior())
            return;

        dTimeAcc += Time.deltaTime;
        state.Update();
        // The step is capped at 0.1 s so a long frame cannot cause a large jump.
        float deltaTime = Mathf.Min(Time.deltaTime, 0.1f);

        Vector2 targetVelocity = this.targetVelocity + GetFlyingOffsetVelocity();
        // Velocity changes by at most 1000 × deltaTime per frame: at 0.016 s, going from 0 toward
        // 60 adds 16.
        velocity.x += Mathf.Sign(targetVelocity.x - velocity.x) * Mathf.Min(Mathf.Abs(targetVelocity.x - velocity.x), 1000f * deltaTime);
        velocity.y += Mathf.Sign(targetVelocity.y - velocity.y) * Mathf.Min(Mathf.Abs(targetVelocity.y - velocity.y), 1000f * deltaTime);
        if (velocity != Vector2.zero)
        {
            PhysObject.HandleInsideWalls();
            PhysObject.UpdateRaycastOrigins();
            PhysObject.ResetCollisions();
            PhysObject.Move(ref velocity, deltaTime, Vector2.zero);
            // Keeps x between 0 and a bound derived from the map size; the rendered position is
            // rounded to whole units.
            PhysObject.RealPosition = Utils.VectorChangeX(PhysObject.RealPosition, Mathf.Clamp(PhysObject.RealPosition.x, 0, PlayerController.Instance.Minimap.CurrentEntry.MapData.Size.x * 30 * 16 - 16));
            transform.position = new Vector3(Mathf.RoundToInt(PhysObject.RealPosition.x), Mathf.RoundToInt(PhysObject.RealPosition.y), PhysObject.RealPosition.z);
        }
    }

    private Vector2 GetFlyingOffsetVelocity()
    {
        // A vertical bob of ±20 with a period of π seconds, since dTimeAcc advances at 2 radians
        // per second.
        return new Vector2(0, Mathf.Sin(dTimeAcc * 2) * 20);
    }

    private void StartIdle()
    {
        targetVelocity = Vector2.zero;
        state.SetState(BehaviorState.Idle, IdleTime.Random());
    }

    private void StartMoving()
    {
        targetVelocity = new Vector2(HorizontalMovementSpeed.Random() * monster.Direction, VerticalMovementSpeed.Random() * verticalDirection);
        state.SetState(BehaviorState.Moving, MovingTime.Random());
    }

    private void DetermineDirection()
    {
        // Keeps the current heading with a 70% chance; the bounds override this to turn the
        // monster back inward, and vertical works the same way from an even split.
        int direction = monster.Direction;
        if (UnityEngine.Random.Range(0f, 1f) > 0.7f)
        {
            direction *= -1;
        }
        if (transform.position.x < BoundsRangeLeft)
        {
            direction = 1;
        }
        else if (transform.position.x > BoundsRangeRight)
        {
            direction = -1;
        }
        monster.SetDirection(direction);

        verticalDirection = (UnityEngine.Random.Range(0f, 1f) > 0.5f ? -1 : 1);
        if (transform.position.y < BoundsRangeBottom)
        {
            verticalDirection = 1;
        }
        else if (transform.position.y > BoundsRangeTop)
        {
            verticalDirection = -1;
        }
    }

    private void UpdateIdle()
    {
        if (state.GetTimePassedInPercent() >= 1)
        {
            DetermineDirection();
            StartMoving();
        }
    }

    private void UpdateMoving()
    {
        // Leaves the move early when outside the bounds and still heading outward. NoIdleChance
        // decides between a new move and idling.
        if (((transform.position.x < BoundsRangeLeft && monster.Direction == -1) || (transform.position.x > BoundsRangeRight && monster.Direction == 1)) ||
            ((transform.position.y < BoundsRangeBottom && verticalDirection == -1) || (transform.position.y > BoundsRangeTop && verticalDirection == 1)) ||
            state.GetTimePassedInPercent() >= 1)
        {
            if (UnityEngine.Random.Range(0f, 1f) < NoIdleChance)
            {
                DetermineDirection();
                StartMoving();
            }
            else
            {
                StartIdle();
            }
        }
    }
}
