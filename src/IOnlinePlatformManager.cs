namespace Pellatia.Online
{
	public interface IOnlinePlatformManager
	{
		void OnAwake();
		void OnStart();
		void OnUpdate();
		bool PluginsReady();
		IOnlineMultiplayerEventMonitor OnlineMultiplayerEventMonitor();
		IOnlineMultiplayerPrivilegeChecksCoordinator OnlineMultiplayerPrivilegeChecksCoordinator();
		IOnlineMultiplayerSessionCoordinator OnlineMultiplayerSessionCoordinator();
		IOnlineMultiplayerSessionEnumerateCoordinator OnlineMultiplayerSessionEnumerateCoordinator();
		IOnlineMultiplayerSessionPropertyCoordinator OnlineMultiplayerSessionPropertyCoordinator();
	}
}
