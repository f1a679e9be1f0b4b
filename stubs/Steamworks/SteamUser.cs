// Stand-in for Steamworks: SteamUser, the user this game runs for (STEAM_STANDIN_ID, else one SteamAPI.Init hands out).
namespace Steamworks
{
	public static class SteamUser
	{
		public static CSteamID GetSteamID()
		{
			return SteamAPI.User;
		}
	}
}
