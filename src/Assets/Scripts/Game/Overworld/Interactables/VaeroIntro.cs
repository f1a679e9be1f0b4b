/*
 * Flies an object with constant acceleration until LandTime passes, then plays its land animation
 * and stops moving.
 */
using UnityEngine;

public class VaeroIntro : MonoBehaviour
{
	public Vector3 MovementSpeed;
	public Vector3 Acceleration;
	public float LandTime;

	protected Vector3 currentSpeed;
	protected bool landed;

	private void Start()
	{
		currentSpeed = MovementSpeed;
		Timer.StartTimer(gameObject, LandTime, Land);
	}

	private void Land()
	{
		GetComponent<tk2dSpriteAnimator>().Play("land");
		landed = true;
	}

	private void Update()
	{
		if (!landed)
		{
			// Velocity is integrated before position each frame, so speed grows by Acceleration
			// per second.
			currentSpeed += Acceleration * Time.deltaTime;
			transform.position += currentSpeed * Time.deltaTime;
		}
	}
}
