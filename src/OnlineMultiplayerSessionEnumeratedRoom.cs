namespace Pellatia.Online
{
	// A session found by the enumeration: the Steam lobby to join.
	public class OnlineMultiplayerSessionEnumeratedRoom
	{
		public Steamworks.CSteamID m_lobby;
	}
}
