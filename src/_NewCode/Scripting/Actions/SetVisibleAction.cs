/*
 * Shows or hides a target, which defaults to the script owner. With a FadeTime it fades the color
 * between transparent and opaque gray and starts or stops the particles; otherwise it acts at
 * once. StayActive keeps the object active and changes only the sprite's alpha.
 */
using System;
using UnityEngine;

public class SetVisibleAction : ScriptAction
{
	public GameObject Target;
	public bool SetVisible;
	public float FadeTime;
	public bool StayActive;

	private float timer;
	
	public override void StartNode(ScriptImpulse impulse)
	{
		if (FadeTime > 0)
		{
			timer = 0;
			StartCinematic();

			if (SetVisible)
			{
				// The object is activated before the tween so the fade-in is visible from its
				// first frame.
				GetTarget().SetActive(true);
				ColorTween.StartTween(GetTarget(), GameDefines.GrayZeroA, GameDefines.Gray, FadeTime, ColorTween.Type.Linear, 0f);
			}
			else
			{
				ColorTween.StartTween(GetTarget(), GameDefines.Gray, GameDefines.GrayZeroA, FadeTime, ColorTween.Type.Linear, 0f);
			}

			var particles = GetTarget().GetComponentsInChildren<ParticleSystem>();

			foreach (var ps in particles)
			{
				if (SetVisible)
				{
					ps.Play();
				}
				else
				{
					ps.Stop();
				}
			}

			// Fades finish from Update after FadeTime has passed; instant changes finish below.
			return;
		}

		if (StayActive)
		{
			tk2dBaseSprite spr = GetTarget().GetComponent<tk2dBaseSprite>();

			if (SetVisible)
			{
				GetTarget().SetActive(true);
			}

			if (spr!=null)
			{
				spr.color = SetVisible ? GameDefines.Gray : GameDefines.GrayZeroA;
			}
		}
		else
		{
			GetTarget().SetActive(SetVisible);
		}

		Finish();
	}

	private void TargetDisappear()
	{
		GetTarget().SetActive(false);
	}

	public override void Update()
	{
		if (FadeTime > 0)
		{
			timer += Time.deltaTime;

			if (timer > FadeTime)
			{
				// A fade-out deactivates the object only after the tween has run, so it is seen
				// fading. With StayActive it stays active at zero alpha.
				if (! StayActive && ! SetVisible)
				{
					TargetDisappear();
				}
				
				Finish();
			}
		}
	}
	
	public override void FinishNode(ScriptImpulse impulse)
	{
		EndCinematic();
	}

	/// <summary>
	/// Overload with no argument: a null Target means the script owner itself.
	/// </summary>
	protected GameObject GetTarget()
	{
		if (Target == null)
		{
			return ScriptOwner.gameObject;
		}

		return Target;
	}
}
