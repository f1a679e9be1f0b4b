namespace Pellatia.Online
{
	public enum OnlineMultiplayerEventStatus
	{
		eNone,
		ePendingInviteToPrimaryUser
	}
}
