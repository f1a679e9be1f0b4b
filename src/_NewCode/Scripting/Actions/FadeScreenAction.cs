/*
 * Fades the screen to or from black over one second while a cinematic runs. Update adds up frame
 * time and finishes the node once a full second has passed.
 */
using System;
using UnityEngine;

[Serializable]
public class FadeScreenAction : ScriptAction
{
	public enum FadeType
	{
		FadeIn,
		FadeOut,
	}

	public FadeType Type;

	private float duration;

	public override void StartNode(ScriptImpulse impulse)
	{
		// Reset here so that each run of the node times a fresh second.
		duration = 0;

		StartCinematic();

		if (Type == FadeType.FadeIn)
		{
			OverlayController.Instance.StartFadeIn(GameDefines.Black, 1f);
		}
		else
		{
			OverlayController.Instance.StartFadeOut(GameDefines.Black, 1f);
		}
	}

	public override void Update()
	{
		duration += Time.deltaTime;

		if (duration >= 1f)
		{
			Finish();
		}
	}

	public override void FinishNode(ScriptImpulse impulse)
	{ 
		EndCinematic();
	}
}
