/*
 * Plays a short attack on the target under a cinematic. A 0.3 s jumping move forward is followed
 * by an action effect and a gray pulse when the move ends, and a second timer finishes the node
 * after one second.
 */
using System;
using UnityEngine;

public class AttackAnimationAction : ScriptAction
{
	public GameObject Target;

	public override void StartNode(ScriptImpulse impulse)
	{
		var target = GetTarget(Target);

		// Forward follows facing: a scale x of -1 moves the target 8 units left, and 1 moves it 8
		// units right.
		var posTween = PositionTween.StartTween(target, target.transform.position, target.transform.position + target.transform.localScale.x * 8f * Vector3.right, 0.3f, PositionTween.Type.Linear);
		posTween.JumpOffset = 5f;

		Timer.StartTimer(target, 0.3f, StartActionEffect);

		Timer.StartTimer(target, 1f, EndEffect);

		StartCinematic();
	}

	protected void StartActionEffect()
	{
		var target = GetTarget(Target);
		ActionStartEffect effect = target.GetComponent<ActionStartEffect>();

		if (effect == null)
		{
			// The effect component is added on first use and reused on later runs.
			effect = target.AddComponent<ActionStartEffect>();
		}

		effect.StartAction();

		ColorTween.StartTween(target, Color.gray, Color.white, 0.6f, ColorTween.Type.PulseOnce, 0.1f);
	}

	protected void EndEffect()
	{
		Finish();
	}
	
	public override void FinishNode(ScriptImpulse impulse)
	{
		EndCinematic();
	}
}
