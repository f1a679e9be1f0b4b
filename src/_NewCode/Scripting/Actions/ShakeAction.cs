/*
 * Starts a camera shake of ShakeStrength for ShakeDuration and finishes once that much frame time
 * has passed. The shake is wrapped in a cinematic only when IsCinematic is set.
 */
using UnityEngine;

public class ShakeAction : ScriptAction
{
	public float ShakeDuration = 1f;
	public float ShakeStrength = 3;
	public bool IsCinematic;

	private float timer;

	public override void StartNode(ScriptImpulse impulse)
	{
		CameraController.Instance.StartShake(ShakeStrength, ShakeDuration);
		timer = 0;


		if (IsCinematic)
		{
			StartCinematic();
		}
	}

	public override void Update()
	{
		timer += Time.deltaTime;

		if (timer >= ShakeDuration)
		{
			Finish();
		}
	}

	public override void FinishNode(ScriptImpulse impulse)
	{
		if (IsCinematic)
		{
			EndCinematic();
		}
	}
}
