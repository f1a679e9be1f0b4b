public enum ECompactCombatActions
{
	Attack = 0,
	Retreat = 3,
	Forfeit = 4
}
