// Random numbers for visuals only. They come from a pool of its own so that they never use up UnityEngine.Random,
// which MultiplayerController seeds to keep both players' combats in step.
public class RandomPool
{
    public static RandomPool Instance { get { return GameController.Instance.DecoRandom; } }

    private float[] values;
    private int index;

    public void Init(int size)
    {
        System.Random random = new System.Random();
        values = new float[size];
        for (int i = 0; i < size; i++)
        {
            values[i] = (float)random.NextDouble();
        }
        index = 0;
    }

    private float Next()
    {
        index = (index + 1) % values.Length;
        return values[index];
    }

    public float Range(float min, float max)
    {
        return min + (max - min) * Next();
    }

    // max is excluded
    public int Range(int min, int max)
    {
        return min + (int)((max - min) * Next());
    }
}
