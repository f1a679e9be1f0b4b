namespace Pellatia.Online
{
	public enum OnlineMultiplayerPrivilegeCheckResult
	{
		eSuccess,
		eNotSignedIn
	}
}
