/*
 * Briefly scales Time.timeScale by TimeScale after Delay and restores it afterwards. dTimeAcc
 * counts scaled time, so the end point Duration × TimeScale spans about Duration real seconds.
 * Example: 0.25 and 0.1 end after 0.025 scaled seconds.
 */
using UnityEngine;

public class ActionSlowDown : ActionModifier
{
	protected float dTimeAcc = 0f;
	public float Duration = 0.25f;
	public float TimeScale = 0.1f;
	public float Delay = 0f;

	protected float scaleBeforeSlowdown;
	protected bool isSlowedDown = false;

	private void Start()
	{
	}

	private void Update ()
	{
		dTimeAcc += Time.deltaTime;
		if (!isSlowedDown)
		{
			if (dTimeAcc >= Delay)
			{
				SlowDown();
			}
		}
		else if (dTimeAcc >= Delay + Duration * TimeScale)
		{
			FastenUp();
		}
	}

	private void SlowDown()
	{
		scaleBeforeSlowdown = Time.timeScale;
		Time.timeScale = TimeScale * scaleBeforeSlowdown;
		isSlowedDown = true;
	}

	private void FastenUp()
	{
		// Restores the scale saved at slowdown and disables the component, so Update stops
		// running.
		Time.timeScale = scaleBeforeSlowdown;
		enabled = false;
	}
}
