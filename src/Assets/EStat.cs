public enum EStat
{
	Attack,
	Magic,
	Defense,
	Health,
	Mana,
	CritChance,
	CritDamage,
	ManaRegen,
	AttackMagic,
	Damage,
	DamageReduction
}
