namespace Pellatia.Online
{
	// The local user once the privilege checks let them online.
	public class OnlineMultiplayerLocalUserId
	{
		public Steamworks.CSteamID m_steamID;
	}
}
