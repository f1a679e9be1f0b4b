/*
 * Lifts the player for FlyDuration seconds, then lets the follower glide to a stop. A three-state
 * machine drives UpdateAction. Lifting holds the player's vertical velocity at LiftVelocity and
 * keeps the follower below the player. AfterLifting bleeds off the horizontal speed captured at
 * the end of the lift while moving the follower. Finished is what IsFinished reports.
 */
using UnityEngine;

public class FlyingAbility : ExploreAbility
{
	public float FlyDuration;
	public float LiftVelocity;
	public GameObject ParticleEffect;
	public bool IsImprovedFlying;

	private float dTimeAcc;
	private FlyingActionState currentState;
	private float horizontalVelocity;

	public override bool EndActionOnGrounded
	{
		get { return true; }
	}

	public override bool CanUseInAir()
	{
		return true;
	}

	public override bool CanUseInWater()
	{
		return false;
	}

	public override bool IsFinished()
	{
		return currentState == FlyingActionState.Finished;
	}

	public override void StartAction()
	{
		currentState = FlyingActionState.Lifting;
		PlayerController.Instance.Physics.IsLifted = true;
		PlayerController.Instance.PlayAnimation("fly");
		PlayerController.Instance.Follower.PlayAnimation("lift");
		dTimeAcc = 0;
	}

	public override void FinishAction()
	{
		// When the ability ends while still lifting, a follower monster with FlyingOffset 0 is
		// flagged the same way as at a normal lift end.
		if (PlayerController.Instance.Physics.IsLifted && PlayerController.Instance.Follower.Monster.FlyingOffset == 0)
		{
			PlayerController.Instance.Follower.Monster.FlyingGroundedMonster = true;
		}
		PlayerController.Instance.Physics.IsLifted = false;
	}

	public override void UpdateAction()
	{
		PlayerFollower follower = PlayerController.Instance.Follower;

		dTimeAcc += Time.deltaTime;
		if (currentState == FlyingActionState.Lifting)
		{
			PlayerController.Instance.Physics.Velocity = Utils.VectorChangeY(PlayerController.Instance.Physics.Velocity, LiftVelocity);
			// The follower sits half the player's sprite height, rounded, below the player
			// position, plus the mirrored offset.
			follower.SetPosition(PlayerController.Instance.PlayerPosition + Vector3.down * Mathf.RoundToInt(PlayerController.Instance.Sprite.GetUntrimmedBounds().size.y / 2) + GetPlayerOffset());

			follower.SetDirection(PlayerController.Instance.Direction);
			if (dTimeAcc >= FlyDuration)
			{
				currentState = FlyingActionState.AfterLifting;
				// The horizontal speed at the end of the lift becomes the glide's starting speed.
				horizontalVelocity = PlayerController.Instance.Physics.Velocity.x;
				PlayerController.Instance.Physics.IsLifted = false;
				if (PlayerController.Instance.Follower.Monster.FlyingOffset == 0)
				{
					PlayerController.Instance.Follower.Monster.FlyingGroundedMonster = true;
				}
				PlayerController.Instance.Follower.PlayAnimation("idle");
			}
		}
		else if (currentState == FlyingActionState.AfterLifting)
		{
			// Speed moves toward zero at 200 units/s without overshooting. 150 at 60 fps drops
			// about 3.33 per frame and hits exactly 0 after about 45 frames. A starting speed of 0
			// stays 0 and finishes at once.
			horizontalVelocity -= Mathf.Sign(horizontalVelocity) * Mathf.Min(Time.deltaTime * 200f, Mathf.Abs(horizontalVelocity));
			// The target Y subtracts the follower's flying offset and half its sprite height.
			Vector3 tarPos = follower.transform.position + new Vector3(horizontalVelocity * Time.deltaTime, -follower.GetFlyingOffset() - follower.Sprite.GetUntrimmedBounds().size.y / 2);
			follower.SetPosition(tarPos);
			if (horizontalVelocity == 0)
			{
				currentState = FlyingActionState.Finished;
			}
		}
	}

	enum FlyingActionState
	{
		Lifting = 0,
		AfterLifting = 1,
		Finished = 2
	}
}
