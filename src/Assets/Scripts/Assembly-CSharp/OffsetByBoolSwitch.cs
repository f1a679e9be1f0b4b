/*
 * Moves an object by a fixed Offset for each progress bool in BoolSwitchNames that is set. A
 * switch that is set and already marked "Completed", or any set switch when Animate is off, adds
 * its Offset at once in Start. A switch that is set but not completed starts a cinematic instead.
 * The player is hidden, the camera focuses, and after AnimationDelay the object slides by
 * AnimationOffset with screen shake, sound and particles. When the slide ends, the switch is
 * marked completed, so the next load applies the Offset directly. The scene then changes to
 * TeleportBackToScenes.
 */
using System.Collections.Generic;
using UnityEngine;

public class OffsetByBoolSwitch : MonoBehaviour
{
	public Vector3 Offset;

	public List<string> BoolSwitchNames;

	public List<string> TeleportBackToScenes;

	public List<string> TeleportBackToTags;

	public bool Animate = true;

	public Vector3 CameraPosition;

	public Vector3 CameraMovement;

	public Vector3 AnimationOffset;

	public float AnimationDelay = 2f;

	public float AnimationDuration = 8f;

	public float TransitionBackDelay = 2f;

	public int ScreenShakeStrength = 1;

	public int EndShakeStrength = 3;

	public AudioClip AnimationSFX;

	public List<ParticleSystem> AnimationParticles;

	private bool cameraMoving;

	private bool animationRunning;

	private float animationTimer;

	/// <summary>
	/// The number of offsets applied in Start. It also picks which switch's Completed bool is set
	/// and which scene and tag the player returns to.
	/// </summary>
	private int boolCounter;

	private void Start()
	{
		if (GameController.Instance == null)
		{
			return;
		}
		Vector3 position = Vector3.zero;
		foreach (string boolSwitchName in BoolSwitchNames)
		{
			if (!ProgressManager.Instance.GetBool(boolSwitchName))
			{
				continue;
			}
			if (ProgressManager.Instance.GetBool(boolSwitchName + "Completed") || !Animate)
			{
				base.transform.localPosition += Offset;
				// position adds up the offsets applied so far, so the camera's focus point moves
				// along with the object.
				position += Offset;
				boolCounter++;
				continue;
			}
			PlayerController.Instance.gameObject.SetActive(false);
			CameraController.Instance.FocusPosition(CameraPosition + position);
			GameStateManager.Instance.StartCinematic(this);
			Timer.StartTimer(base.gameObject, AnimationDelay, StartAnimation);
			cameraMoving = true;
		}
	}

	private void StartAnimation()
	{
		animationRunning = true;
		CameraController.Instance.StartShake(ScreenShakeStrength, AnimationDuration);
		SFXController.Instance.PlaySFX(AnimationSFX);
		foreach (ParticleSystem animationParticle in AnimationParticles)
		{
			animationParticle.Play();
		}
	}

	private void Update()
	{
		if (cameraMoving)
		{
			// The pan is spread over the delay, the animation and the wait before returning. For
			// example, 2 + 8 + 2 gives 12 s to cover CameraMovement.
			CameraController.Instance.FocusPosition(CameraController.Instance.CurrentPos + CameraMovement * Time.deltaTime / (AnimationDuration + AnimationDelay + TransitionBackDelay));
		}
		if (animationRunning)
		{
			// The object slides by the whole AnimationOffset over AnimationDuration.
			base.transform.localPosition += AnimationOffset * Time.deltaTime / AnimationDuration;
			animationTimer += Time.deltaTime;
			if (animationTimer >= AnimationDuration)
			{
				animationRunning = false;
				ProgressManager.Instance.SetBool(BoolSwitchNames[boolCounter] + "Completed", true);
				CameraController.Instance.StartShake(EndShakeStrength, 0.2f);
				Timer.StartTimer(base.gameObject, TransitionBackDelay, TransitionBack);
			}
		}
	}

	private void TransitionBack()
	{
		PlayerController.Instance.Follower.CancelExploreAction();
		OverlayController.Instance.StartFadeOut(Color.black, 0.2f);
		string text = "";
		// The tag is optional; when no tag is listed for this index, an empty string is passed.
		if (TeleportBackToTags.Count > boolCounter)
		{
			text = TeleportBackToTags[boolCounter];
		}
		GameController.Instance.StartSceneChange(TeleportBackToScenes[boolCounter], PlayerController.Instance.transform.position, GameController.SceneChangeType.ScriptedSceneChange, 0.3f, text);
		UIController.Instance.ShowSavingSign();
	}
}
