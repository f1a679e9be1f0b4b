/*
 * Swimming mode for the player, usable in the air but not outside water. StartAction sets physics
 * to swimming and plays the swim animations. While exploring, UpdateAction ends swimming once the
 * player has no current water, or is grounded without being half in water. Otherwise it keeps the
 * follower under the player. Interact also ends it through finishedSwimming.
 */
using UnityEngine;

public class SwimmingAbility : ExploreAbility
{
	public bool ResistsStreams = false;
	protected bool finishedSwimming;

	public override bool CanUseOutsideWater() => false;

	public override bool CanUseInAir() => true;

	public override bool IsFinished() => finishedSwimming;

	public override bool EndOnTransition() => false;

	public override void StartAction()
	{
		PlayerController.Instance.Physics.IsSwimming = true;
		// Vertical swim speed restarts at zero on each use.
		PlayerController.Instance.Physics.VerticalSwimVelocity = 0;
		PlayerController.Instance.Animator.Play("swim");
		finishedSwimming = false;

		PlayerController.Instance.Follower.PlayAnimation("swim");
	}

	public override void FinishAction()
	{
		PlayerController.Instance.Physics.IsSwimming = false;
		PlayerController.Instance.Follower.PlayAnimation("idle");
	}

	public override void PressInteract()
	{
		FinishSwimming();
	}

	private void FinishSwimming()
	{
		finishedSwimming = true;
	}

	public override void UpdateAction()
	{
		// Outside exploration this never ends swimming; it only moves the follower.
		if (GameStateManager.Instance.IsExploring() && (PlayerController.Instance.CurrentWater == null || (!PlayerController.Instance.CurrentWater.IsPlayerHalfInWater() && PlayerController.Instance.Physics.Collisions.below)))
		{
			FinishSwimming();
		}
		else
		{
			PlayerFollower follower = PlayerController.Instance.Follower;

			follower.DTimeAcc = 0;
			// The follower sits below the player by its flying offset plus half its sprite height,
			// then shifted by GetPlayerOffset.
			follower.SetPosition(PlayerController.Instance.PlayerPosition + Vector3.down * (follower.Monster.FlyingOffset + (follower.Sprite.GetUntrimmedBounds().size.y / 2)) + GetPlayerOffset());
			follower.SetDirection(PlayerController.Instance.Direction);
		}
	}
}
