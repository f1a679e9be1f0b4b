public enum ETargetType
{
	SingleEnemy,
	AllEnemies,
	SingleAlly,
	Self,
	AllAllies,
	DeadAlly
}
