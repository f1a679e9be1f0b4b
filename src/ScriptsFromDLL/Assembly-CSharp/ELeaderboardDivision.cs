public enum ELeaderboardDivision
{
	Bronze,
	Silver,
	Gold,
	Diamond,
	Master
}
