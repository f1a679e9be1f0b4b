/*
 * Moves the camera by Translate over Duration seconds, starting from where it was when the node
 * began. MovementType chooses the easing curve, and a cinematic runs throughout.
 */
using UnityEngine;

public class MoveCameraAction : ScriptAction
{
	public float Duration = 1;
	public Vector3 Translate;
	public EMovementType MovementType;

	protected float startTime = 0;
	protected Vector3 startCameraPos;

	public override void StartNode(ScriptImpulse impulse)
	{
		startTime = Time.time;
		StartCinematic();

		startCameraPos = CameraController.Instance.transform.position;
	}

	public override void Update()
	{
		// Progress comes from elapsed time: Duration 2 with one second gone gives 0.5. Clamping
		// makes the last frame land exactly on Translate.
		float f = Mathf.Clamp01((Time.time - startTime) / Duration);


		Vector3 pos = startCameraPos + Utils.InterpolateMovement(f, MovementType) * Translate;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		CameraController.Instance.SetPosition(pos);

		if (f >= 1f)
		{
			Finish();
		}
	}
	
	public override void FinishNode(ScriptImpulse impulse)
	{
		EndCinematic();
	}
}
