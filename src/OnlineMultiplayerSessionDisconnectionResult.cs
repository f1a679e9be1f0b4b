namespace Pellatia.Online
{
	public enum OnlineMultiplayerSessionDisconnectionResult
	{
		eSessionLost
	}
}
