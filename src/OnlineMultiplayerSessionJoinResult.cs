namespace Pellatia.Online
{
	public enum OnlineMultiplayerSessionJoinResult
	{
		eSuccess,
		eSessionUnavailable,
		eRejected
	}
}
