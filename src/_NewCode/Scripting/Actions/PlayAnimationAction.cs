/*
 * Plays a named clip on the target's sprite animator. Looping clips finish the node at once, while
 * one-shot clips hold a cinematic until the clip stops playing.
 */
using UnityEngine;

public class PlayAnimationAction : ScriptAction
{
	public GameObject Target;
	public string AnimName;

	public override void StartNode(ScriptImpulse impulse)
	{
		GetTarget(Target).GetComponent<tk2dSpriteAnimator>().Play(AnimName);

		tk2dSpriteAnimationClip.WrapMode wrapMode = GetTarget(Target).GetComponent<tk2dSpriteAnimator>().CurrentClip.wrapMode;

		// Loop, random loop and ping-pong clips never stop on their own, so waiting on them would
		// keep the node open.
		if (wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop || wrapMode == tk2dSpriteAnimationClip.WrapMode.RandomLoop || wrapMode == tk2dSpriteAnimationClip.WrapMode.PingPong)
		{
			Finish();
		}
		else
		{
			StartCinematic();
		}
	}

	public override void Update()
	{
		if (!(GetTarget(Target).GetComponent<tk2dSpriteAnimator>().IsPlaying(AnimName)))
		{
			Finish();
		}
	}

	public override void FinishNode(ScriptImpulse impulse)
	{
		EndCinematic();
	}
}
