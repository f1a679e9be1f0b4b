/*
 * Shoots a grappling line at the nearest active anchor in range and pulls the player up to hang
 * below it. StartAction picks the anchor, lifts the player and spawns the rope sprite.
 * UpdateAction then steps one state per frame through extending, pulling, hanging and Finished,
 * which IsFinished reports; FinishAction then clears the lift and destroys the rope. A jump, or a
 * collider in the hook's path, jumps straight to Finished. stateProgression restarts at 0 for each
 * timed state and grows by deltaTime divided by that state's duration.
 */
using UnityEngine;

public class GrapplingAbility : ExploreAbility
{
	public GameObject GrapplingVisuals;
	public AudioClip ShootSFX;

	/// <summary>
	/// An anchor must be strictly closer than these on each axis, besides being the nearest in
	/// straight-line distance.
	/// </summary>
	public float MaxDistanceX = 300f;
	public float MaxDistanceY = 180f;

	public float ExpandDuration = 0.2f;
	public float PullDuration = 0.5f;
	public float HangDuration = 0.3f;

	protected enum GrapplingState
	{
		ExpandingHook,
		Pull,
		Hanging,
		Finished
	}

	/// <summary>
	/// Fraction 0..1 through the current timed state.
	/// </summary>
	protected float stateProgression;
	protected GrapplingState state;

	protected tk2dTiledSprite currentVisuals;
	protected GrapplingAnchor currentAnchor;

	/// <summary>
	/// Player position taken at StartAction. The target is the anchor's grappling point, or, with
	/// no anchor, a point 200 units in the facing direction.
	/// </summary>
	protected Vector3 startPosition;
	protected Vector3 targetPosition;

	public override bool CanUseInAir() => true;

	public override bool IsFinished() => state == GrapplingState.Finished;

	public override void OnPlayerJump()
	{
		// Works in any phase, since IsFinished only checks for Finished.
		state = GrapplingState.Finished;
	}

	public override void FinishAction()
	{
		// Undoes the lift set in StartAction. Needs currentVisuals, which StartAction creates.
		PlayerController.Instance.Physics.IsLifted = false;

		Destroy(currentVisuals.gameObject);
		currentVisuals = null;

		PlayerController.Instance.Follower.SetVisible(false, true);
	}

	public override void StartAction()
	{
		// Starting best distance; it is larger than the about 350 units the default axis limits
		// allow.
		float currentBestDistance = 10000;
		currentAnchor = null;

		stateProgression = 0;
		state = GrapplingState.ExpandingHook;

		startPosition = PlayerController.Instance.PlayerPosition;

		// The lift flag and zero velocity are set before the hook starts moving the player
		// directly; FinishAction clears the flag again.
		PlayerController.Instance.Physics.IsLifted = true;
		PlayerController.Instance.Physics.Velocity = Vector2.zero;

		// The follower goes to the player position plus two thirds (1/1.5) of its center offset.
		PlayerController.Instance.Follower.SetPosition(PlayerController.Instance.PlayerPosition + (PlayerController.Instance.Follower.Monster.GetCenterOffset() / 1.5f));

		foreach (GrapplingAnchor anchor in GameController.Instance.GrapplingAnchors)
		{
			// Inactive anchors are skipped.
			if (!anchor.gameObject.activeSelf)
				continue;

			float distance = Vector2.Distance(anchor.transform.position, PlayerController.Instance.PlayerPosition);
			float distanceX = Mathf.Abs(anchor.transform.position.x - PlayerController.Instance.PlayerPosition.x);
			float distanceY = Mathf.Abs(anchor.transform.position.y - PlayerController.Instance.PlayerPosition.y);

			// On equal distance the anchor found first stays.
			if (distanceX < MaxDistanceX && distanceY < MaxDistanceY && distance < currentBestDistance)
			{
				currentBestDistance = distance;
				currentAnchor = anchor;
			}
		}

		currentVisuals = Utils.InstantiateInLevel(GrapplingVisuals).GetComponent<tk2dTiledSprite>();
		// The rope starts with zero length and 8 units thick; UpdateVisuals stretches it each
		// frame.
		currentVisuals.dimensions = new Vector2(0, 8);

		SFXController.Instance.PlaySFX(ShootSFX);

		if (currentAnchor != null)
		{
			targetPosition = currentAnchor.GetGrapplingPosition();
		}
		else
		{
			// With no anchor the hook still flies out and then ends, so the shot plays as a miss.
			targetPosition = startPosition + new Vector3(PlayerController.Instance.Direction * 200, 0);
		}
	}

	public override void UpdateAction()
	{
		switch (state)
		{
			case GrapplingState.ExpandingHook:
				stateProgression = Mathf.Clamp01(stateProgression + (Time.deltaTime / ExpandDuration));

				// The hook tip moves linearly from start to target as progression goes from 0 to
				// 1.
				Vector3 currentPosition = startPosition + (targetPosition - startPosition) * stateProgression;
				UpdateVisuals(startPosition, currentPosition);

				// Any collider in CollisionMask between the start and the current tip ends the
				// grapple at once, even when an anchor was found.
				if (Physics2D.Raycast(startPosition, currentPosition - startPosition, Vector3.Distance(currentPosition, startPosition), PlayerController.Instance.Physics.CollisionMask).collider != null)
				{
					state = GrapplingState.Finished;
					break;
				}

				if (stateProgression >= 1)
				{
					if (currentAnchor != null)
					{
						state = GrapplingState.Pull;
						stateProgression = 0;
					}
					else
					{
						state = GrapplingState.Finished;
					}
				}
				break;

			case GrapplingState.Pull:
				stateProgression = Mathf.Clamp01(stateProgression + (Time.deltaTime / PullDuration));

				// The player is pulled to 16 units below the anchor while the rope end stays on
				// the anchor.
				Vector3 pullTargetPosition = targetPosition + new Vector3(0, -16, 0);
				Vector3 pullCurrentPosition = startPosition + (pullTargetPosition - startPosition) * stateProgression;

				UpdateVisuals(pullCurrentPosition, targetPosition);

				// The position is set directly each frame, and the follower moves with it.
				PlayerController.Instance.PlayerPosition = pullCurrentPosition;
				PlayerController.Instance.Follower.SetPosition(pullCurrentPosition + PlayerController.Instance.Follower.Monster.GetCenterOffset());

				if (stateProgression >= 1)
				{
					state = GrapplingState.Hanging;
					stateProgression = 0;
				}
				break;

			case GrapplingState.Hanging:
				stateProgression = Mathf.Clamp01(stateProgression + (Time.deltaTime / HangDuration));

				// Holds the player where the pull ended until HangDuration has passed.
				PlayerController.Instance.PlayerPosition = targetPosition + new Vector3(0, -16, 0);

				if (stateProgression >= 1)
				{
					state = GrapplingState.Finished;
				}
				break;
		}
	}

	/// <summary>
	/// Stretches the tiled rope between two points. Its width is their 2D distance and its rotation
	/// is the signed angle from +x, so an end point straight above gives 90 degrees.
	/// </summary>
	protected void UpdateVisuals(Vector3 startPos, Vector3 endPos)
	{
		float distance = Vector2.Distance(startPos, endPos);
		currentVisuals.dimensions = new Vector2(distance, 8);

		currentVisuals.transform.rotation = Quaternion.Euler(0, 0, Vector2.SignedAngle(Vector2.right, endPos - startPos));
		// Placed at startPos, pushed 1 unit along z.
		currentVisuals.transform.position = startPos + new Vector3(0, 0, 1);
	}
}
