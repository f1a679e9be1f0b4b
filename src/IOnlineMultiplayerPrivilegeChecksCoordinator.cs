namespace Pellatia.Online
{
	public interface IOnlineMultiplayerPrivilegeChecksCoordinator
	{
		bool IsIdle();
		bool Start(LocalUserOnlineIdentity identity, OnlineMultiplayerPrivilegeCheckCallback callback);
		void Cancel();
	}
}
