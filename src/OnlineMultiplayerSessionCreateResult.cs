namespace Pellatia.Online
{
	public enum OnlineMultiplayerSessionCreateResult
	{
		eSuccess
	}
}
