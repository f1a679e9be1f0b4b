using System;

[Serializable]
public class IntRange
{
    public IntRange(int min, int max)
    {
        Min = min;
        Max = max;
    }

	public int Min;
	public int Max;

    // Max is included, like the Min..Max of FloatRange.
    public int Random()
    {
        return RandomPool.Instance.Range(Min, Max + 1);
    }
}
