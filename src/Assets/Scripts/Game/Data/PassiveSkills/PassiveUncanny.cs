/// <summary>
/// Grants DodgeChance only while the target is concealed; otherwise the dodge chance is zero.
/// </summary>
public class PassiveUncanny : PassiveSkill
{
    public float DodgeChance = 0.3f;

    public override float GetDodgeChance(Monster target, Monster attacker)
    {
        if (!target.Concealed)
        {
            return 0f;
        }
        return DodgeChance;
    }
}
