namespace Pellatia.Online
{
	// Each property is kept in the Steam lobby's data under its id's name.
	public class SteamMultiplayerSessionPropertyCoordinator : IOnlineMultiplayerSessionPropertyCoordinator
	{
		public OnlineMultiplayerSessionProperty FindProperty(OnlineMultiplayerSessionPropertyId id)
		{
			return new OnlineMultiplayerSessionProperty { m_name = id.ToString() };
		}
	}
}
