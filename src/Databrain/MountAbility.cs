/*
 * Lets the player ride the follower monster. StartAction sets physics to riding. Each UpdateAction
 * places the follower under the player's sprite and advances a bob timer, chosen by whether the
 * follower plays walk or idle. The result goes into JumpOffsetPercent, which GetPlayerOffset uses
 * to bob the rider. Interact only sets a flag, and the ride ends once the player is also on the
 * ground. FinishAction then sets the follower on nearby ground or hides it.
 */
using UnityEngine;

public class MountAbility : ExploreAbility
{
	public Vector3 PlayerJumpOffset;
	public float PlayerJumpFrequency;

	public Vector3 PlayerIdleOffset;
	public float PlayerIdleFrequency;

	public bool AlternativeRideAnimation = false;

	/// <summary>Offset percent.</summary>
	public float JumpOffsetPercent { get; protected set; }

	protected bool finishedRiding;
	private float jumpTimer;
	private float idleJumpTimer;

	/// <summary>
	/// Both conditions are required, so pressing interact in mid-air waits until landing.
	/// </summary>
	public override bool IsFinished() => finishedRiding && PlayerController.Instance.Physics.Collisions.below;

	public override bool EndOnTransition() => false;

	public override void StartAction()
	{
		PlayerController.Instance.Physics.IsRiding = true;
		PlayerController.Instance.Animator.Play("ride");
		finishedRiding = false;

		jumpTimer = 0;
		idleJumpTimer = 0;
	}

	public override void FinishAction()
	{
		PlayerController.Instance.Physics.IsRiding = false;

		// A point half the untrimmed sprite height below the physics position, with that
		// half-height rounded to whole units.
		Vector3 playerPosition = PlayerController.Instance.Physics.PhysObject.RealPosition + Vector3.down * Mathf.RoundToInt(PlayerController.Instance.Sprite.GetUntrimmedBounds().size.y / 2f);
		RaycastHit2D groundHit = Utils.CheckForGround(playerPosition, 16, 256);

		PlayerController.Instance.Follower.Clear(false);

		// The follower is set on the ground only when the player is grounded and the hit is within
		// 20 units vertically of the physics position; otherwise it is hidden.
		if (PlayerController.Instance.Physics.Collisions.below && groundHit && Mathf.Abs(groundHit.point.y - PlayerController.Instance.Physics.PhysObject.RealPosition.y) < 20)
		{
			PlayerController.Instance.Follower.SetPosition(new Vector3(groundHit.point.x, groundHit.point.y, playerPosition.z));
		}
		else
		{
			PlayerController.Instance.Follower.SetVisible(false, false);
		}
	}

	public override void PressInteract()
	{
		finishedRiding = true;
	}

	public override Vector3 GetPlayerOffset()
	{
		// PlayerOffset is mirrored on x by the facing Direction.
		Vector3 offset = PlayerOffset;
		offset.x *= PlayerController.Instance.Direction;

		// The walk or idle animation is checked here too, so any other animation adds no bob even
		// if the percent is still nonzero.
		if (JumpOffsetPercent > 0)
		{
			if (PlayerController.Instance.Follower.Animator.IsPlaying("walk"))
			{
				offset += PlayerJumpOffset * JumpOffsetPercent;
			}
			else if (PlayerController.Instance.Follower.Animator.IsPlaying("idle"))
			{
				offset += PlayerIdleOffset * JumpOffsetPercent;
			}
		}

		return offset;
	}

	public override void UpdateAction()
	{
		PlayerFollower follower = PlayerController.Instance.Follower;
		Vector3 mountPosition = PlayerController.Instance.Physics.PhysObject.RealPosition;
		
		// The mount goes half the sprite height below the player; unlike FinishAction, this value
		// is not rounded.
		mountPosition += Vector3.down * (PlayerController.Instance.Sprite.GetUntrimmedBounds().size.y / 2f);

		if (PlayerController.Instance.Follower.Animator.IsPlaying("walk"))
		{
			jumpTimer += Time.deltaTime;
			// The timer is passed by ref, so GetJumpOffsetPercent can change it as well as return
			// the percent.
			JumpOffsetPercent = Utils.GetJumpOffsetPercent(ref jumpTimer, PlayerJumpFrequency);

			// Only walking raises the mount itself, by JumpOffset times the percent; the idle bob
			// moves only the rider through GetPlayerOffset.
			if (PlayerController.Instance.Follower.Monster.JumpOffset > 0)
			{
				float offset = PlayerController.Instance.Follower.Monster.JumpOffset * JumpOffsetPercent;
				mountPosition += Vector3.up * offset;
			}

			// Clearing the other timer restarts each bob cycle from zero when the animation
			// switches.
			idleJumpTimer = 0;
		}
		else if (PlayerController.Instance.Follower.Animator.IsPlaying("idle"))
		{
			idleJumpTimer += Time.deltaTime;
			JumpOffsetPercent = Utils.GetJumpOffsetPercent(ref idleJumpTimer, PlayerIdleFrequency);

			jumpTimer = 0;
		}
		else
		{
			// Any other animation clears both timers and the bob.
			jumpTimer = 0;
			idleJumpTimer = 0;
			JumpOffsetPercent = 0;
		}

		// Runs every update, so the follower tracks the player's physics position and facing.
		follower.SetPosition(mountPosition);
		follower.SetDirection(PlayerController.Instance.Direction);
	}
}
