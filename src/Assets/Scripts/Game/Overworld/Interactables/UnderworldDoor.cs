/*
 * Plays the opening of a door once its start bool is set. Update marks the door complete at once
 * and starts a timer chain. MakeTokenVisible reveals a token per tick, and once five are shown
 * OpenDoor animates the door, shakes the camera and enables the DoorTransition. On later loads
 * Start reads the completion bool to show the opened state directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnderworldDoor : MonoBehaviour
{
	public string StartAnimationVariable = "OpenUnderworldDoor";
	public string CompleteVariable = "UnderworldDoorIsOpen";
	public tk2dSpriteAnimator DoorAnim;
	public float ShakeStrength = 1f;
	public float StartAnimationTimer = 0.5f;
	public float MakeTokenVisibleTimer = 1f;
	public float OpenDoorTimer = 2f;
	public float OpenDoorAnimationTimer = 2f;
	
	public List<GameObject> SanctuaryTokens;
	public DoorTransition DoorTransition;

	public AudioClip TokenVisibleSFX;
	public AudioClip DoorOpenSFX;

	private int tokenCounter;

	// Use this for initialization
	void Start ()
	{
		if (GameController.Instance == null) { return; }
		// While unopened, the tokens and the walkable transition are hidden; once open, the
		// closed-door animator object is removed instead.
		if (!ProgressManager.Instance.GetBool(CompleteVariable))
		{
			foreach (GameObject token in SanctuaryTokens)
			{
				token.gameObject.SetActive(false);
			}
			DoorTransition.gameObject.SetActive(false);
		}
		else
		{
			DoorAnim.gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(GameController.Instance == null) {return;}
		if (ProgressManager.Instance.GetBool(StartAnimationVariable) && !ProgressManager.Instance.GetBool(CompleteVariable))
		{
			Timer.StartTimer(gameObject, StartAnimationTimer, MakeTokenVisible);
			// Setting CompleteVariable in the same frame stops this check from starting the chain
			// again.
			ProgressManager.Instance.SetBool(CompleteVariable, true);
		}
	}

	private void MakeTokenVisible()
	{
		SFXController.Instance.PlaySFX(TokenVisibleSFX);
		// tokenCounter indexes SanctuaryTokens in order and is advanced by one per tick.
		SanctuaryTokens[tokenCounter].SetActive(true);
		tokenCounter++;
		// The chain reveals five tokens, indices 0 to 4, before scheduling OpenDoor.
		if (tokenCounter < 5)
		{
			Timer.StartTimer(gameObject, MakeTokenVisibleTimer, MakeTokenVisible);
		}
		else
		{
			Timer.StartTimer(gameObject, OpenDoorTimer, OpenDoor);
		}
	}

	private void OpenDoor()
	{
		DoorAnim.Play("Open");
		SFXController.Instance.PlaySFX(DoorOpenSFX);
		Timer.StartTimer(gameObject, OpenDoorAnimationTimer, OpenDoorComplete);
		GameController.Instance.Camera.StartShake(ShakeStrength, OpenDoorAnimationTimer);
		DoorTransition.gameObject.SetActive(true);
	}

	private void OpenDoorComplete()
	{
		DoorAnim.gameObject.SetActive(false);
	}

}
