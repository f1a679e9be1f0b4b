/*
 * A one-time event fired by player contact and recorded under EventName in progress data. If the
 * player is airborne and NeedToWaitForLanding holds, it cancels the follower's action and starts a
 * cinematic. Update then polls until the player touches ground, ends the cinematic and triggers.
 * Start hides the participants once the event or DisappearBool is set, and OnDestroy calls
 * EndCinematic for this event.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameEvent : Interactable
{
	public string EventName;
	public List<GameObject> Participants;
	public bool WaitTillPlayerLands;
	public string PlayerLandsConditionBool = string.Empty;
	private bool waitForLanding;

	public bool NeedToWaitForLanding
	{
		get
		{
			// An empty PlayerLandsConditionBool means WaitTillPlayerLands alone decides.
			return WaitTillPlayerLands && (PlayerLandsConditionBool == string.Empty || ProgressManager.Instance.GetBool(PlayerLandsConditionBool));
		}
	}

	void OnDestroy()
	{
		if (GameController.Instance == null || GameStateManager.Instance == null)
			return;

		GameStateManager.Instance.EndCinematic(this);
	}

	/// <summary>
	/// Never interacted with directly; only PlayerContact starts it.
	/// </summary>
	public override bool CanInteract() { return false; }

	protected override void Start()
	{
		// We need to wait till first update since the GameController wasn't created yet!
		if (GameController.Instance == null)
			return;

		base.Start();

		if (ProgressManager.Instance.GetBool(EventName) || (DisappearBool != null && DisappearBool != string.Empty && ProgressManager.Instance.GetBool(DisappearBool)))
		{
			foreach (GameObject obj in Participants)
			{
				if (obj != null)
				{
					obj.SetActive(false);
				}
			}
		}
	}

	protected override void Update()
	{
		base.Update();

		if (waitForLanding)
		{
			// Cancel swimming, since we're most likely falling!
			if (PlayerController.Instance.Physics.IsSwimming)
			{
				// Swimming is switched off while waiting, and the follower's action is cancelled.
				PlayerController.Instance.Physics.IsSwimming = false;
				PlayerController.Instance.Follower.CancelExploreAction();
			}

			if (PlayerController.Instance.Physics.PhysObject.Collisions.below)
			{
				GameStateManager.Instance.EndCinematic(this);
				waitForLanding = false;
				TriggerEvent();
			}
		}
	}

	public override void PlayerContact()
	{
		if ((EventName != string.Empty && ProgressManager.Instance.GetBool(EventName)) ||
			(DisappearBool != null && DisappearBool != string.Empty && ProgressManager.Instance.GetBool(DisappearBool)))
		{
			return;
		}

		MenuList.CloseAll();

		// Set before triggering, so repeated contact while waiting to land returns early at the
		// check above.
		ProgressManager.Instance.SetBool(EventName, true);

		if (PlayerController.Instance.Physics.PhysObject.Collisions.below || !NeedToWaitForLanding)
		{
			TriggerEvent();
		}
		else
		{
			PlayerController.Instance.Follower.CancelExploreAction();

			waitForLanding = true;
			GameStateManager.Instance.StartCinematic(this, true);
		}
	}

	void TriggerEvent()
	{
		base.PlayerContact();

		// Outside exploration, the player is put into the idle animation.
		if (!GameStateManager.Instance.IsExploring())
		{
			PlayerController.Instance.PlayAnimation("idle");
		}
	}
}
