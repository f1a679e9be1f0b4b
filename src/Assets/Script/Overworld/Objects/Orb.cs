/*
 * Makes an orb that reacts to attacks rather than to direct interaction. A hit flashes the orb,
 * pulses its light, plays a sound after 0.25 s, and after 0.5 s sets an optional progress flag.
 * IsActivated stays true across that half second. SetDisabled ends the orb's tweens and timers and
 * darkens it. Re-enabling switches the ColorTween that Start cached back on, so Start must have
 * run first.
 */
using UnityEngine;

public class Orb : Interactable
{
    public tk2dBaseSprite Light;
    public AudioClip SFX;
    /// <summary>
    /// Cached in Start. SetDisabled(false) dereferences it.
    /// </summary>
    private ColorTween tween;
    
    public bool IsActivated { get; set; }
    public bool IsDisabled { get; protected set; }

    /// <summary>
    /// Progress flag that UpdateBool sets true half a second after a hit. An empty string skips it.
    /// </summary>
    public string BoolActivatedOnInteraction = string.Empty;

    public override bool CanInteract()
    {
        return false;
    }

    protected override void Start()
    {
        base.Start();

        tween = GetComponent<ColorTween>();
    }

    public void SetDisabled( bool disabled )
    {
        if( disabled )
        {
            // Tweens and timers on this object are ended, so the pending sound and flag timers
            // started by TriggeredByAttack are ended as well.
            ColorTween.EndTween(gameObject, false, false, 1);
            GetComponent<tk2dBaseSprite>().color = GameDefines.DarkGray;
            Timer.EndTimers(gameObject, false);
        }
        else
        {
            tween.enabled = true;
        }
        IsDisabled = disabled;
    }
	public override void TriggeredByAttack(AttackAbility attack)
	{
        if (!IsDisabled)
        {
            // Quick 0.25 s flash from gray to white, then a queued 2 s fade back to gray.
            ColorTween.StartTween(gameObject, GameDefines.Gray, GameDefines.White, 0.25f, ColorTween.Type.Linear, 0.0f, false, 1, false);
            ColorTween.QueueTween(gameObject, GameDefines.White, GameDefines.Gray, 2.0f, ColorTween.Type.Linear, 0.0f, false, 1);

            Color c = Light.color;
            // The light keeps its RGB and pulses alpha between 0.075 and 0.125 over 2 s. Its scale
            // pulses up to 1.5x over 3 s.
            ColorTween.StartTween(Light.gameObject, new Color(c.r, c.g, c.b, 0.075f), new Color(c.r, c.g, c.b, 0.125f), 2.0f, ColorTween.Type.PulseOnce, 0.0f, false, 1, false);
            ScaleTween.StartTween(Light.gameObject, Vector2.one, Vector2.one * 1.5f, 3.0f, ScaleTween.Type.PulseOnce, 0.0f);

            // The flag update fires at 0.5 s and the sound at 0.25 s, both measured from the hit.
            Timer.StartTimer(gameObject, 0.5f, new Timer.TimeoutFunction(UpdateBool), false);

            Timer.StartTimer(gameObject, 0.25f, new Timer.TimeoutFunction(PlaySfx), false);

            // Stays true until UpdateBool runs. Each hit while the orb is enabled starts the whole
            // sequence again.
            IsActivated = true;
        }
	}

    private void PlaySfx()
    {
        SFXController.Instance.PlaySFX(SFX, 1.0f, 1.0f);
    }

    /// <summary>
    /// Runs from the 0.5 s timer. It is protected virtual, so a subclass can replace what happens
    /// when that timer fires.
    /// </summary>
    protected virtual void UpdateBool()
    {
        if (BoolActivatedOnInteraction != string.Empty)
        {
            ProgressManager.Instance.SetBool(BoolActivatedOnInteraction, true);
        }
        IsActivated = false;
    }
}
