namespace Pellatia.Online
{
	public interface IOnlineMultiplayerEventMonitor
	{
		OnlineMultiplayerSessionInvite PendingInviteEvent { get; }
		OnlineMultiplayerEventStatus Update(LocalUserOnlineIdentity identity);
		void Flush();
	}
}
