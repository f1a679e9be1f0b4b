/*
 * Puts the player into ghost form. StartAction sets the flag, tints the player from gray to
 * GhostFormColor over one second, plays Anim at the player and resets the follower's ghost-form
 * fields. The action reports finished after CastDuration seconds.
 */
using UnityEngine;

public class AvoidMonstersAbility : ExploreAbility
{
	public GameObject Anim;

	protected bool finishedCast;
	protected float dTimeAcc;

	public float GhostFormDuration = 10f;
	public Color GhostFormColor = new Color(0.4f, 0.3f, 0.5f, 0.5f);
	public float CastDuration = 1f;

    public override bool IsFinished() {
		return finishedCast;
    }

	public override bool EndOnTransition()
	{
		return false;
	}

    public override void StartAction()
	{
		finishedCast = false;
		PlayerController.Instance.GhostForm = true;
		ColorTween.StartTween(PlayerController.Instance.gameObject, GameDefines.Gray, GhostFormColor, 1f, ColorTween.Type.Linear);
		AnimElement.PlayAnimElement(Anim, PlayerController.Instance.PlayerPosition);
		PlayerController.Instance.Follower.GhostFormTimer = 0f;
		PlayerController.Instance.Follower.StartedGhostFormEndAnim = false;
		dTimeAcc = 0;
    }

    public override void UpdateAction()
    {
		dTimeAcc += Time.deltaTime;
		// Finishing ends only the cast; this class never clears GhostForm.
		if (dTimeAcc > CastDuration)
		{
			finishedCast = true;
		}
	}
}
