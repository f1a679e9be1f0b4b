namespace Pellatia.Online
{
	// Invites reach a Steam game through the Steam overlay, which the stand-in Steam does not have; so no invite is ever pending.
	public class SteamMultiplayerEventMonitor : IOnlineMultiplayerEventMonitor
	{
		public OnlineMultiplayerSessionInvite PendingInviteEvent
		{
			get { return null; }
		}

		public OnlineMultiplayerEventStatus Update(LocalUserOnlineIdentity identity)
		{
			return OnlineMultiplayerEventStatus.eNone;
		}

		public void Flush()
		{
		}
	}
}
