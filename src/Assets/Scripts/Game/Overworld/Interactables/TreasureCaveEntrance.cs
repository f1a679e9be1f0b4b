/*
 * Slides a cave entrance by AnimationOffset once its progress bool is set, with a camera shake,
 * sound and particles. A separate "Completed" bool makes the animation play once, and later loads
 * apply the offset at once.
 */
using UnityEngine;

public class TreasureCaveEntrance : MonoBehaviour
{
	public string ActivateBool = "TreasureCaveEntranceActivated";
	public AudioClip AnimationSFX;
	public float AnimationDuration = 8;
	public ParticleSystem AnimationParticle;
	public Vector3 AnimationOffset;

	void Start()
	{
		// If the entrance was already opened in an earlier session, it starts at its moved
		// position.
		if (ProgressManager.Instance.GetBool(ActivateBool))
		{
			transform.localPosition += AnimationOffset;
		}
	}

	void Update()
	{
		if(GameController.Instance == null) {return;}
		if (ProgressManager.Instance.GetBool(ActivateBool) && !ProgressManager.Instance.GetBool(ActivateBool + "Completed"))
		{
			StartAnimation();
		}
	}

	private void StartAnimation()
	{
		// The completion bool is set first so the next Update does not restart the animation.
		ProgressManager.Instance.SetBool(ActivateBool + "Completed", true);
		CameraController.Instance.StartShake(1, AnimationDuration);
		SFXController.Instance.PlaySFX(AnimationSFX, 1, 1);
		AnimationParticle.Play();
		PositionTween.StartTween(gameObject, transform.localPosition, transform.localPosition + AnimationOffset, AnimationDuration, PositionTween.Type.Linear);
	}
}
