/*
 * A timed orb puzzle: activating any orb starts a timer with ticking sounds. If every orb is
 * active before Duration runs out, the run ends and the orbs stay set. Otherwise Deactivate clears
 * all their bools and disables them for DeactivateOrbsDuration before enabling them again.
 */
using System.Collections.Generic;
using UnityEngine;

public class WateringPlantsPuzzle : MonoBehaviour
{
	public List<Orb> Orbs;
	public float Duration;
	public float TickInterval = 2;
	public float DeactivateOrbsDuration = 2;
	public AudioClip TickSound;

	protected bool isActivated;
	private float timer;
	private int tickCounter;

	// Update is called once per frame
	void Update ()
	{
		if (!isActivated && IsAnyBoolSet())
		{
			isActivated = true;
			timer = 0;
			tickCounter = 0;
		}
		if (isActivated)
		{
			timer += Time.deltaTime;
			if (AreAllBoolSet())
			{
				isActivated = false;
				return;
			}
			if (timer > Duration)
			{
				Deactivate();
			}
			else
			{
				// Ticks fire at 0, TickInterval, 2×TickInterval and so on. With an interval of 2,
				// the first frame plays one tick and the next comes after 2 seconds.
				if (timer > tickCounter * TickInterval)
				{
					SFXController.Instance.PlaySFX(TickSound);
					tickCounter++;
				}
			}
		}
	}

	public void Deactivate()
	{
		foreach (Orb orb in Orbs)
		{
			// Clearing the bools stops IsAnyBoolSet from restarting the run during the lockout.
			ProgressManager.Instance.SetBool(orb.BoolActivatedOnInteraction, false);
			orb.SetDisabled(true);
		}
		isActivated = false;
		Timer.StartTimer(gameObject, DeactivateOrbsDuration, ActivateOrbs);
	}

	private void ActivateOrbs()
	{
		foreach (Orb orb in Orbs)
		{
			orb.SetDisabled(false);
		}
	}

	private bool IsAnyBoolSet()
	{
		foreach (Orb orb in Orbs)
		{
			if (ProgressManager.Instance.GetBool(orb.BoolActivatedOnInteraction))
			{
				return true;
			}
		}
		return false;
	}

	private bool AreAllBoolSet()
	{
		foreach (Orb orb in Orbs)
		{
			// An orb counts as done if its progress bool is set or it reports IsActivated itself.
			if (!ProgressManager.Instance.GetBool(orb.BoolActivatedOnInteraction) && !orb.IsActivated)
			{
				return false;
			}
		}
		return true;
	}
}
