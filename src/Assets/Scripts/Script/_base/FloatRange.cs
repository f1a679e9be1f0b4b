/*
 * Serializable min/max float pair: Lerp maps a fraction onto it, Random draws between the bounds
 * from the shared pool.
 */
using UnityEngine;
using System;

[Serializable]
public class FloatRange
{
    public FloatRange(float min, float max)
    {
        Min = min;
        Max = max;
    }

	public float Min;
	public float Max;
    public float Lerp(float percent)
    {
        return Mathf.Lerp(Min, Max, percent);
    }

    public float Random()
    {
        return RandomPool.Instance.Range(Min, Max);
    }
}
