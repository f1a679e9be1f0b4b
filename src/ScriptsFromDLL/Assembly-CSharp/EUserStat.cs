public enum EUserStat
{
	OpponentRating
}
