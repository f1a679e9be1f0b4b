/*
 * Moves a target by Translate. With Teleport the move is instant; otherwise the target is stepped
 * each Update at Speed units per second, optionally snapped to the ground, and can turn around at
 * the end.
 */
using UnityEngine;

public class MoveAction : ScriptAction
{
    public GameObject Target;
	public float Speed = 150f;
    public Vector3 Translate;
	public bool IsCinematic = true;
    public bool TurnAtTheEnd;
	public bool Teleport;
	public bool IsFlying;
	public float GroundCheckOffset;

    protected float distanceTravelled = 0;

	public override void StartNode(ScriptImpulse impulse)
	{

		// Teleport faces the target along Translate.x, or against it when TurnAtTheEnd is set.
		// Mathf.Sign returns 1 for 0, so a purely vertical jump faces right, or left when turning.
		if (Teleport)
		{
			var t = GetTarget(Target);

			t.transform.position = t.transform.position + Translate;

			if (TurnAtTheEnd)
			{
				t.transform.localScale = new Vector3(-Mathf.Sign(Translate.x),1,1);
			}
			else
			{
				t.transform.localScale = new Vector3(Mathf.Sign(Translate.x),1,1);
			}
			Finish();
			return;
		}

		if (IsCinematic)
		{
			StartCinematic();
		}

		tk2dSpriteAnimator anim = GetTarget(Target).GetComponent<tk2dSpriteAnimator>();

		if (anim!=null)
		{
			if (anim.GetClipByName("walk")!=null)
			{
				anim.Play("walk");
			}
		}

		// Facing is left unchanged for purely vertical moves.
		if (Translate.x != 0)
		{
			GetTarget(Target).transform.localScale = new Vector3(Mathf.Sign(Translate.x), 1, 1);
		}

		distanceTravelled = 0;
	}
	
	public override void Update()
	{
		float dTime = Time.deltaTime * Speed;

		distanceTravelled += dTime;

		Vector3 endPosition = GetTarget(Target).transform.position + Translate.normalized * dTime;

		if (!IsFlying)
		{
			// Unless IsFlying is set, the new point is snapped to ground found by
			// Utils.CheckForGround within 16 plus GroundCheckOffset. Its y is raised by half the
			// untrimmed sprite height, rounded, so the sprite stands on the hit point.
			RaycastHit2D ray = Utils.CheckForGround(endPosition, 16f + GroundCheckOffset);

			if (ray.collider!=null)
			{
				endPosition.x = ray.point.x;
				endPosition.y = ray.point.y + Mathf.RoundToInt(GetTarget(Target).GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size.y / 2);
			}
		}


		GetTarget(Target).transform.position = endPosition;

		// This compares the summed step lengths, not the position, so the last frame can go past
		// the goal. For example, Speed 150 at 60 fps steps 2.5 per frame, and a Translate of 100
		// finishes on frame 41 at 102.5.
		if (distanceTravelled > Translate.magnitude)
		{
			tk2dSpriteAnimator anim = GetTarget(Target).GetComponent<tk2dSpriteAnimator>();

			if (anim != null)
			{
				anim.Play("idle");
			}

			// Turning here flips whatever facing the walk set in StartNode.
			if (TurnAtTheEnd)
			{
				GetTarget(Target).transform.localScale = new Vector3(-GetTarget(Target).transform.localScale.x, 1, 1);
			}

			Finish();
		}
	}
	
	public override void FinishNode(ScriptImpulse impulse)
	{
		if (IsCinematic)
		{
			EndCinematic();
		}
	}
}
