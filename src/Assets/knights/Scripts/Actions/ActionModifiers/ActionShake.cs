/*
 * Shakes the camera once at Start without timings, otherwise once per timing in order, at the same
 * strength and duration.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionShake : ActionModifier
{
    public float ShakeDuration = 0.2f;
    public float ShakeStrength = 5.0f;

    public List<float> ShakeTimings;

    protected int shakeCount = 0;
    protected float timer;

    void Start()
    {
        if (ShakeTimings == null || ShakeTimings.Count == 0)
        {
            GameController.Instance.Camera.StartShake(ShakeStrength, ShakeDuration);
        }
    }

    void Update()
    {
        // The timer only advances while shakes remain, and at most one shake starts per frame.
        if (shakeCount < ShakeTimings.Count)
        {
            timer += Time.deltaTime;

            if (timer >= ShakeTimings[shakeCount])
            {
                GameController.Instance.Camera.StartShake(ShakeStrength, ShakeDuration);
                shakeCount++;
            }
        }
    }
}
