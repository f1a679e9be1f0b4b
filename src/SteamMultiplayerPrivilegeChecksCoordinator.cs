using Steamworks;

namespace Pellatia.Online
{
	// On Steam a user may play online when the identity is the user Steam runs for. The answer comes on the next update.
	public class SteamMultiplayerPrivilegeChecksCoordinator : IOnlineMultiplayerPrivilegeChecksCoordinator
	{
		private LocalUserOnlineIdentity m_identity;
		private OnlineMultiplayerPrivilegeCheckCallback m_callback;

		public bool IsIdle()
		{
			return m_callback == null;
		}

		public bool Start(LocalUserOnlineIdentity identity, OnlineMultiplayerPrivilegeCheckCallback callback)
		{
			if (!IsIdle())
			{
				return false;
			}
			m_identity = identity;
			m_callback = callback;
			return true;
		}

		public void Cancel()
		{
			m_callback = null;
		}

		public void Update()
		{
			if (m_callback == null)
			{
				return;
			}
			OnlineMultiplayerPrivilegeCheckCallback callback = m_callback;
			m_callback = null;
			if (m_identity.m_steamID == SteamUser.GetSteamID())
			{
				callback(new OnlineMultiplayerReturnCode<OnlineMultiplayerPrivilegeCheckResult>(OnlineMultiplayerReturnCode<OnlineMultiplayerPrivilegeCheckResult>.Code.eSuccess, OnlineMultiplayerPrivilegeCheckResult.eSuccess),
					new OnlineMultiplayerLocalUserId { m_steamID = m_identity.m_steamID });
			}
			else
			{
				callback(new OnlineMultiplayerReturnCode<OnlineMultiplayerPrivilegeCheckResult>(OnlineMultiplayerReturnCode<OnlineMultiplayerPrivilegeCheckResult>.Code.eFailed, OnlineMultiplayerPrivilegeCheckResult.eNotSignedIn), null);
			}
		}
	}
}
