using Steamworks;

namespace Pellatia.Online
{
	public class SteamMultiplayerSessionUserId : IOnlineMultiplayerSessionUserId
	{
		public CSteamID SteamId { get; private set; }
		public ulong UniqueId { get { return SteamId.m_SteamID; } }
		public string DisplayName { get; private set; }
		public bool IsLocal { get { return SteamId == SteamUser.GetSteamID(); } }
		public bool IsHost { get; private set; }

		public SteamMultiplayerSessionUserId(CSteamID steamId, bool isHost)
		{
			SteamId = steamId;
			DisplayName = SteamFriends.GetFriendPersonaName(steamId);
			IsHost = isHost;
		}
	}
}
