/*
 * Plays SFX once at Start when there are no timings, otherwise once per timing from Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionSFX : ActionModifier
{
    public AudioClip SFX;
    public float Volume = 1.0f;
    public float Pitch = 1.0f;
    public float PitchIncrease = 0.0f;
    public List<float> SfxTimings;

    protected int currentSFX = 0;
    protected float timer = 0;
    void Start()
    {
        if (SfxTimings == null || SfxTimings.Count == 0)
        {
            GameController.Instance.SFX.PlaySFX(SFX, Volume, 1.0f);
        }
    }

    void Update()
    {
        if (currentSFX < SfxTimings.Count && SFX != null)
        {
            timer += Time.deltaTime;

            if (timer > SfxTimings[currentSFX])
            {
                // Each later clip rises by PitchIncrease: Pitch 1 and 0.1 play the third at 1.2;
                // at most one clip starts per frame.
                GameController.Instance.SFX.PlaySFX(SFX, Volume, Pitch + currentSFX * PitchIncrease);
                currentSFX++;
            }
        }
    }
}
