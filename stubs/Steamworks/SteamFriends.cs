// Stand-in for Steamworks: SteamFriends, users' names (STEAM_STANDIN_NAME, else "Player <id>"); each game writes its own at start.
using System.IO;

namespace Steamworks
{
	public static class SteamFriends
	{
		public static string GetFriendPersonaName(CSteamID user)
		{
			string path = Path.Combine(SteamAPI.Root, "name-" + user + ".txt");
			return File.Exists(path) ? File.ReadAllText(path) : user.ToString();
		}
	}
}
