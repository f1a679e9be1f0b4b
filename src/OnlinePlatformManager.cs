using Steamworks;

namespace Pellatia.Online
{
	// The online layer on Steam. Its update runs Steam's callbacks each frame, the platform's (AbstractPlatform) too.
	public class OnlinePlatformManager : IOnlinePlatformManager
	{
		private bool m_pluginsReady;
		private SteamMultiplayerEventMonitor m_eventMonitor = new SteamMultiplayerEventMonitor();
		private SteamMultiplayerPrivilegeChecksCoordinator m_privilegeChecksCoordinator = new SteamMultiplayerPrivilegeChecksCoordinator();
		private SteamMultiplayerSessionCoordinator m_sessionCoordinator = new SteamMultiplayerSessionCoordinator();
		private SteamMultiplayerSessionEnumerateCoordinator m_sessionEnumerateCoordinator = new SteamMultiplayerSessionEnumerateCoordinator();
		private SteamMultiplayerSessionPropertyCoordinator m_sessionPropertyCoordinator = new SteamMultiplayerSessionPropertyCoordinator();

		public void OnAwake()
		{
			m_pluginsReady = SteamAPI.Init();
		}

		public void OnStart()
		{
		}

		public void OnUpdate()
		{
			if (!m_pluginsReady)
			{
				return;
			}
			SteamAPI.RunCallbacks();
			m_privilegeChecksCoordinator.Update();
			m_sessionCoordinator.Update();
		}

		public bool PluginsReady()
		{
			return m_pluginsReady;
		}

		public IOnlineMultiplayerEventMonitor OnlineMultiplayerEventMonitor()
		{
			return m_eventMonitor;
		}

		public IOnlineMultiplayerPrivilegeChecksCoordinator OnlineMultiplayerPrivilegeChecksCoordinator()
		{
			return m_privilegeChecksCoordinator;
		}

		public IOnlineMultiplayerSessionCoordinator OnlineMultiplayerSessionCoordinator()
		{
			return m_sessionCoordinator;
		}

		public IOnlineMultiplayerSessionEnumerateCoordinator OnlineMultiplayerSessionEnumerateCoordinator()
		{
			return m_sessionEnumerateCoordinator;
		}

		public IOnlineMultiplayerSessionPropertyCoordinator OnlineMultiplayerSessionPropertyCoordinator()
		{
			return m_sessionPropertyCoordinator;
		}
	}
}
