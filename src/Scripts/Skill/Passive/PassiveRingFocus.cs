/// <summary>
/// Multiplies stats from ring equipment by 1 + Bonus, which doubles them by default. Other
/// equipment keeps a multiplier of 1.
/// </summary>
public class PassiveRingFocus : PassiveSkill
{
    public float Bonus = 1.0f;

    public override float GetEquipmentStatMultiplier(Monster monster, Equipment equipment, EStat stat)
    {
        if (equipment.Type == Equipment.EquipmentType.Ring)
            return 1f + this.Bonus;
        return 1f;
    }
}
