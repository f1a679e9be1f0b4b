/*
 * After cancelling any follower exploring, places the player's follower in front of or behind the
 * player, at a socket, or releases it. A cinematic then holds for just over 0.2 s before the node
 * finishes.
 */
using System;
using UnityEngine;

public class PositionFollowerAction : ScriptAction
{
	public enum PositioningType
	{
		InFrontOfPlayer,
		BehindPlayer,
        AtSocket,
        Clear,
	}

	public PositioningType Type;
    public GameObject Socket;
    public int Direction = 1;
    public bool FaceAwayFromPlayer;

	protected float timer;

	public override void StartNode(ScriptImpulse impulse)
	{
        PlayerController.Instance.Follower.CancelExploreAction();

        StartCinematic();

		if (Type == PositioningType.InFrontOfPlayer)
		{
            // In front, the follower faces the player by default. A right-facing player (Direction
            // 1) puts it 32 units to the right, facing left (-1); FaceAwayFromPlayer reverses that
            // facing.
            int dir = (FaceAwayFromPlayer ? -1 : 1) * -PlayerController.Instance.Direction;

            PositionFollower(PlayerController.Instance.PlayerPosition + PlayerController.Instance.Direction * Vector3.right * 32f, dir);
        }
		else if (Type == PositioningType.BehindPlayer)
		{
            // Behind, the follower takes the player's own direction, which again faces the player,
            // 32 units to the rear.
            int dir = (FaceAwayFromPlayer ? -1 : 1) * PlayerController.Instance.Direction;

            PositionFollower(PlayerController.Instance.PlayerPosition - PlayerController.Instance.Direction * Vector3.right * 32f, dir);
		}
        else if (Type == PositioningType.AtSocket)
        {
            PositionFollower(Socket.transform.position, Direction);
        }
        else
        {
            // Clear releases the forced position, but the node still waits out the same timer.
            PlayerController.Instance.Follower.ClearForcedPosition();
        }

		timer = 0;
	}

	private void PositionFollower(Vector3 targetPos, int direction)
	{
        PlayerController.Instance.Follower.ForcePosition(targetPos, direction);
	}
	
	public override void Update()
	{
		timer += Time.deltaTime;

		if (timer > 0.2f)
		{
			Finish();
		}
	}
	
	public override void FinishNode(ScriptImpulse impulse)
	{
		EndCinematic();
	}
}
