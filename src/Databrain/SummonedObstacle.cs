/*
 * On spawn, fades the obstacle in and then to gray. Disappear turns off its collider at once,
 * fades it out and destroys it 0.3 seconds later.
 */
using System;
using UnityEngine;

public class SummonedObstacle : MonoBehaviour
{
	public bool IsBigObstacle { get; set; }

	private void Start()
	{
		ColorTween.StartTween(gameObject, GameDefines.WhiteZeroA, GameDefines.White, 0.3f, ColorTween.Type.Linear);
		ColorTween.QueueTween(gameObject, GameDefines.White, GameDefines.Gray, 0.3f, ColorTween.Type.Linear);
	}

	public void Disappear()
	{
		// The collider goes off before the fade, so the obstacle stops colliding while it
		// disappears.
		gameObject.GetComponent<Collider2D>().enabled = false;
		ColorTween.StartTween(gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.3f, ColorTween.Type.Linear);

		Timer.StartTimer(gameObject, 0.3f, FinishDisappearing);
	}

	private void FinishDisappearing()
	{
		Destroy(gameObject);
	}
}
