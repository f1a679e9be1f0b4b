public enum EMonsterType
{
	None,
	All,
	Aquatic,
	Beast,
	Mechanical,
	Slime
}
