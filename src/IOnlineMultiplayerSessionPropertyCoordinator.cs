namespace Pellatia.Online
{
	public interface IOnlineMultiplayerSessionPropertyCoordinator
	{
		OnlineMultiplayerSessionProperty FindProperty(OnlineMultiplayerSessionPropertyId id);
	}
}
