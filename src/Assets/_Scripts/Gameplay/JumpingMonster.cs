/*
 * Hops an object back and forth around its starting local position in timer-driven bursts. Start
 * waits a random JumpDelay and rolls a burst size and a random facing. Each StartJump schedules
 * the next call JumpDuration + JumpMinDelay later and tweens the object JumpReach sideways with a
 * JumpHeight arc. When a burst is used up, it waits a new random delay and rolls a new burst size.
 * Direction and sprite flip whenever the next jump would pass the JumpRange bound on the current
 * side.
 */
using UnityEngine;

public class JumpingMonster : MonoBehaviour
{
	public IntRange JumpCount = new IntRange(1, 3);			// jumps
	public FloatRange JumpRange = new FloatRange(-40, 40);  // game units
	public float JumpHeight = 16;							// game units
    public float JumpDuration = 0.5f;						                // seconds
    public float JumpMinDelay = 0.2f;                       // seconds
    public float JumpReach = 0.0f;
	public FloatRange JumpDelay = new FloatRange(1, 3);		// seconds

    protected int RemainingJumps;
    protected Vector3 originPosition;
    protected int direction;
    protected tk2dSprite sprite;

    void Start()
    {
        if (GameController.Instance == null)
        {
            return;
        }

        Timer.StartTimer(gameObject, JumpDelay.Random(), StartJump);
        RemainingJumps = JumpCount.Random();
        originPosition = transform.localPosition;
        direction = Random.Range(0f, 1f) > 0.5f ? 1 : - 1;
        sprite = GetComponent<tk2dSprite>();

        if (direction < 0)
        {
            sprite.FlipX = true;
        }
    }

    void StartJump()
    {
        // The decrement comes before the test, so a roll of N gives N jumps and then one pause
        // call.
        RemainingJumps--;
        if (RemainingJumps >= 0)
        {
            Timer.StartTimer(gameObject, JumpDuration + JumpMinDelay, StartJump);

            float moveX = transform.localPosition.x - originPosition.x;

            // Example with JumpRange -40..40 and JumpReach 10: at x offset 35 moving right, |35 +
            // 10| = 45 > 40, so the monster turns and jumps left to 25. With the default JumpReach
            // of 0 it hops in place.
            float max = Mathf.Abs(direction > 0 ? JumpRange.Max : JumpRange.Min);

            if (Mathf.Abs(moveX + (JumpReach * direction)) > max)
            {
                direction *= -1;
                sprite.FlipX = !sprite.FlipX;
            }

            PositionTween jumpUp = PositionTween.StartTween(gameObject, transform.localPosition, transform.localPosition + Vector3.right * direction * JumpReach, JumpDuration, PositionTween.Type.Linear, 0);
            jumpUp.JumpOffset = JumpHeight;
        }
        else
        {
            Timer.StartTimer(gameObject, JumpDelay.Random(), StartJump);
            RemainingJumps = JumpCount.Random();
        }
    }

    // Update is called once per frame
    void Update ()
    {
	
	}
}
