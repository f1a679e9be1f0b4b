namespace Pellatia.Online
{
	public delegate void OnlineMultiplayerSessionCreateCallback(OnlineMultiplayerReturnCode<OnlineMultiplayerSessionCreateResult> result);
}
