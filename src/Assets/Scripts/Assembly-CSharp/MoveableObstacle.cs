/*
 * Pushes a block sideways when an attack hits it. The block moves in the attack's direction by up
 * to MoveDistance and stops short if collision geometry lies in its path. While a 0.5 s move is
 * running, further hits are ignored.
 */
using UnityEngine;

public class MoveableObstacle : Interactable
{
	public AudioClip MoveSFX;

	public float MoveDistance = 32f;

	public float BlockWidth = 32f;

	private bool isMoving;

	public bool IsBeingDestroyed { get; protected set; }

	public override bool CanInteract()
	{
		return false;
	}

	public override void TriggeredByAttack(AttackAbility attack)
	{
		if (!isMoving)
		{
			float direction = attack.AnimElementInstance.Direction;
			float distance = MoveDistance;
			// The probe starts at the leading edge, 8 units below the centre, and is pulled back
			// one unit so that a wall touching the edge is still hit.
			Vector3 vector = base.transform.position + new Vector3(BlockWidth * 0.5f * direction, -8f, 0f);
			RaycastHit2D raycastHit2D = Physics2D.Raycast(vector + Vector3.right * (0f - direction), Vector2.right * direction, distance, PlayerController.Instance.Physics.CollisionMask);
			if ((bool)raycastHit2D.collider)
			{
				// A hit shortens the move to the gap. For example, with a block width of 32 moving
				// right, the edge is at +16, and a wall 10 units beyond it limits the push to 10.
				distance = Vector2.Distance(vector, raycastHit2D.point);
			}
			PositionTween.StartTween(base.gameObject, base.transform.localPosition, base.transform.localPosition + Vector3.right * distance * direction, 0.5f, PositionTween.Type.Decelerated);
			// The timer matches the 0.5 s tween, so isMoving clears just as the block arrives.
			Timer.StartTimer(base.gameObject, 0.5f, FinishMovement);
			isMoving = true;
		}
	}

	private void FinishMovement()
	{
		isMoving = false;
	}
}
