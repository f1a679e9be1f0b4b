/*
 * Walks the player a horizontal distance by forcing movement in the sign of Translate, under a
 * cinematic. The player stops once the x distance from the start reaches the absolute value of
 * Translate.
 */
using UnityEngine;

public class MovePlayerAction : ScriptAction
{
    public float Translate;
    public bool TurnAtTheEnd;

    protected float startPosX;

	public override void StartNode(ScriptImpulse impulse)
	{
		StartCinematic();
		startPosX = PlayerController.Instance.transform.position.x;
		PlayerController.Instance.ForceMovementDirection = (int)Mathf.Sign(Translate);
		PlayerController.Instance.IsForceMovement = true;

		PlayerController.Instance.Follower.CancelExploreAction();
	}

	public override void Update()
	{
		// The distance is measured as an absolute value, so this works in either direction. A
		// Translate of 0 forces movement to the right in StartNode but stops on the first Update,
		// since 0 >= 0.
		if (Mathf.Abs(PlayerController.Instance.transform.position.x - startPosX) >= Mathf.Abs(Translate))
		{
			PlayerController.Instance.ForceMovementDirection = 0;
			PlayerController.Instance.IsForceMovement = false;

			PlayerController.Instance.PlayAnimation("idle");
			PlayerController.Instance.Follower.Animator.Play("idle");
			
			Finish();

			if (TurnAtTheEnd)
			{
				PlayerController.Instance.Flip();
			}
		}
	}
	
	public override void FinishNode(ScriptImpulse impulse)
	{
		EndCinematic();
	}
}
