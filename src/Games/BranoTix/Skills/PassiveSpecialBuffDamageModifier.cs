/// <summary>
/// During enemy stat calculation, multiplies the damageReduction stat of an enemy carrying the
/// configured special buff by 1 + DamageBonus.
/// </summary>
public class PassiveSpecialBuffDamageModifier : PassiveSkill
{
	public float DamageBonus = 0.1f;

	public BuffManager.ESpecialBuff Buff;

	public override void OnCalculateEnemyStats(Monster enemy)
	{
		if (enemy.BuffManager.GetSpecialBuff(this.Buff) != null)
		{
			MonsterStats currentStats = enemy.CurrentStats;
			currentStats.damageReduction *= 1f + this.DamageBonus;
			enemy.CurrentStats = currentStats;
		}
	}
}
