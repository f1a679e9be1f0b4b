/*
 * Summons one obstacle on the ground in front of the follower. StartAction removes any earlier
 * obstacle and probes the ground on both sides of the spot. It rejects rope bridges, colliders
 * with a breakable platform child, points inside box colliders, occupied spots and walls, then
 * either spawns the obstacle or plays a failure animation and a delayed cancel sound. After that,
 * UpdateAction just counts time until Duration passes. RemoveRemainings fades out the obstacle
 * left from the last summon.
 */
using UnityEngine;

public class SummonObstacleAbility : ExploreAbility
{
	public GameObject Obstacle;
	public AudioClip SFX;

	public Vector3 Offset = new Vector3(32, 32, 0);
	public float Duration = 0.6f;
	public float GroundHitTestDistance = 4;

	public LayerMask CheckDamageObstacleMask;
	public GameObject SummonFailAnim;
	public bool IsBigObstacle;

	protected SummonedObstacle summonedObstacle;

	private float dTimeAcc;

	public override bool IsFinished() => dTimeAcc > Duration;

	public override void RemoveRemainings()
	{
		if (summonedObstacle != null)
		{
			summonedObstacle.Disappear();
			summonedObstacle = null;
		}
	}

	public override void StartAction()
	{
		dTimeAcc = 0;

		// Only one summoned obstacle is kept: the previous one fades before a new spot is tested.
		RemoveRemainings();

		PlayerFollower follower = PlayerController.Instance.Follower;
		Vector3 sideOffset = Offset;
		// Mirrored by the follower's facing, so the spot is always ahead of it.
		sideOffset.x *= PlayerController.Instance.Follower.Direction;
		Vector3 checkPosition = follower.GetCenterPosition() + sideOffset;

		// rightHit probes at minus GroundHitTestDistance and leftHit at plus.
		RaycastHit2D rightHit = Utils.CheckForGround(checkPosition + new Vector3(-GroundHitTestDistance, 0, 0), 0, 80);
		RaycastHit2D leftHit = Utils.CheckForGround(checkPosition + new Vector3(GroundHitTestDistance, 0, 0), 0, 80);

		RaycastHit2D groundHit = new RaycastHit2D();
		if (rightHit.collider != null)
		{
			groundHit = rightHit;
		}
		// The higher hit wins; on equal height rightHit stays, and with only one hit that one is
		// used.
		if (leftHit.collider != null)
		{
			if (rightHit.collider == null || rightHit.point.y < leftHit.point.y)
			{
				groundHit = leftHit;
			}
		}

		bool canPlaced = false;
		if (groundHit.collider != null)
		{
			// Both branches below leave canPlaced false, so placement fails on these colliders.
			if (groundHit.collider.transform.parent != null && groundHit.collider.transform.parent.gameObject.GetComponent<RopeBridge>() != null)
			{
				// Casting summon on rope bridge
			}
			else if (groundHit.collider.transform.childCount > 0 && groundHit.collider.transform.GetChild(0).gameObject.GetComponent<BreakablePlatform>() != null)
			{
				// Casting summon on chest
			}
			else
			{
				// Fails when the check point lies inside a box collider's bounds, compared at that
				// collider's own z.
				if (!(groundHit.collider is BoxCollider2D && groundHit.collider.bounds.Contains(new Vector3(checkPosition.x, checkPosition.y, groundHit.collider.bounds.center.z))))
				{
					Vector3 obstaclePosition = new Vector3(checkPosition.x, groundHit.point.y, checkPosition.z);
					// Starts at the hit point and is raised by half the obstacle's untrimmed
					// sprite height, rounded.
					obstaclePosition.y += Mathf.RoundToInt(Obstacle.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size.y / 2f);

					// A 16 by 16 box at the obstacle spot, filtered by CheckDamageObstacleMask.
					Collider2D[] cols = Physics2D.OverlapBoxAll(obstaclePosition, new Vector2(16, 16), 0, CheckDamageObstacleMask);

					bool canPlaceHere = true;
					foreach (Collider2D col in cols)
					{
						if (col.GetComponent<DamageObstacle>() != null)
						{
							canPlaceHere = false;
							break;
						}

						Monster monster = col.GetComponent<Monster>();
						// Monsters not visible inside the monster farm block the spot; visible
						// ones do not.
						if (monster != null && !monster.IsVisibleInsideMonsterFarm())
						{
							canPlaceHere = false;
							break;
						}
					}

					// Points 3 units past the probe width on each side and 6 units up must also be
					// outside walls.
					if (canPlaceHere &&
						!Utils.IsInsideWall(obstaclePosition + new Vector3(-GroundHitTestDistance - 3, 3 * 2, 0)) &&
						!Utils.IsInsideWall(obstaclePosition + new Vector3(GroundHitTestDistance + 3, 3 * 2, 0)))
					{
						GameObject obstacle = Utils.InstantiateInLevel(Obstacle);
						obstacle.transform.position = obstaclePosition;

						summonedObstacle = obstacle.GetComponent<SummonedObstacle>();
						summonedObstacle.IsBigObstacle = IsBigObstacle;

						canPlaced = true;
					}
				}
			}
		}

		// Sound and attack animation play whether or not placement succeeded.
		SFXController.Instance.PlaySFX(SFX);
		PlayerController.Instance.Follower.PlayAnimation("attackFast");

		if (!canPlaced)
		{
			AnimElement.PlayAnimElement(SummonFailAnim, follower.GetCenterPosition() + Vector3.right * sideOffset.x);
			// The cancel sound follows 0.3 s later, on a timer bound to the follower's game
			// object.
			Timer.StartTimer(PlayerController.Instance.Follower.gameObject, 0.3f, FailedPlacingObstacle);
		}
	}

	private void FailedPlacingObstacle()
	{
		SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuCancel);
	}

	public override void UpdateAction()
	{
		// IsFinished turns true once this passes Duration, so about 0.6 s by default.
		dTimeAcc += Time.deltaTime;
	}

	public override void FinishAction()
	{
		PlayerController.Instance.Follower.PlayAnimation("idle");
	}
}
