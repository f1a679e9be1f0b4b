namespace Pellatia.Online
{
	public class LocalUserOnlineIdentity
	{
		public Steamworks.CSteamID m_steamID;
	}
}
