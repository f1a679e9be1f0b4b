/// <summary>
/// Team members holding a shield get damageMultiplicator × (1 + DamageBonus), which is 1.1 by
/// default. Unshielded members are unchanged.
/// </summary>
public class PassiveProtectedOffense : PassiveSkill
{
	public float DamageBonus = 0.1f;

    public override void OnCalculateTeamMonsterStats(Monster monster)
    {
        if (monster.Shield <= 0)
            return;

		var stats = monster.CurrentStats;
		stats.damageMultiplicator *= 1f + this.DamageBonus;
		monster.CurrentStats = stats;
    }
}
