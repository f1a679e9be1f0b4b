/// <summary>
/// Returns Chance as the redirect probability only when the attack would be redirected to the
/// owning monster itself; otherwise it returns zero.
/// </summary>
public class PassiveTaunt : PassiveSkill
{
    public float Chance = 0.25f;

    public override float GetRedirectAttackChance(Monster monster, Monster redirectTo, Monster target, Monster attacker)
    {
        if (redirectTo == monster)
        {
            return Chance;
        }
        return 0f;
    }
}
