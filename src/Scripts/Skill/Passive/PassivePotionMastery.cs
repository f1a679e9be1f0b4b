/// <summary>
/// Returns a potion multiplier of 1 + IncreaseValue, which is 1.2 by default.
/// </summary>
public class PassivePotionMastery : PassiveSkill
{
    public float IncreaseValue = 0.2f;

    public override float GetPotionMultiplier()
    {
        return IncreaseValue + 1f;
    }
}
