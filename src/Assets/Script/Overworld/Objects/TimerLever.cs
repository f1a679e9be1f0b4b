/*
 * Runs a timed lever. Pulling it sets a progress flag, plays a sound and animation, and restarts
 * the timer. While exploring, Update plays a tick sound once per TickInterval and clears the flag
 * after Duration. Start clears the flag, so the lever begins reset every time it loads. Time
 * outside exploring does not count toward the timer.
 */
using UnityEngine;

public class TimerLever : Interactable {

	public float TickInterval = 1;
	public float Duration = 10;

	public string BoolSwitchName;

	public AudioClip Lever;
	public AudioClip TickSound;
	
	protected bool isActivated = false;

	/// <summary>
	/// Seconds since the pull, advanced only while exploring.
	/// </summary>
	private float timer = 0;
	private int tickCounter = 0;

	public override void Interact() {
	    base.Interact();
	    SFXController.Instance.PlaySFX(Lever, 1, 1);
		
		ProgressManager.Instance.SetBool(BoolSwitchName, true);
		GetComponent<tk2dSpriteAnimator>().Play("PullRight");
		timer = 0;
		tickCounter = 0;
		isActivated = true;
	}

	protected override void Start()
	{
		base.Start();
		Deactivate();
	}
	
	protected override void Update()
	{
		base.Update();
		if( GameStateManager.Instance == null || !GameStateManager.Instance.IsExploring() )
		{
			return;
		}

	    if( isActivated )
		{
			timer += Time.deltaTime;
			if( timer > Duration )
			{
				Deactivate();
			}
			else if( timer > tickCounter * TickInterval )
			{
				SFXController.Instance.PlaySFX(TickSound, 0.7f, 1);
				tickCounter++;
			}
		}
	}

    public void Deactivate()
    {
        ProgressManager.Instance.SetBool(BoolSwitchName, false);
        isActivated = false;
    }

    public override bool ConsumesInteraction()
    {
        return true;
    }
}
