namespace Pellatia.Online
{
	// An invite into a session: the Steam lobby to join.
	public class OnlineMultiplayerSessionInvite
	{
		public Steamworks.CSteamID m_lobby;
	}
}
