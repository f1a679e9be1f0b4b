// Stand-in for Steamworks: one user's entry on a leaderboard: the score and the ints kept with it.
namespace Steamworks
{
	public struct SteamLeaderboardEntry
	{
		public CSteamID User;
		public int Score;
		public int[] Details;
	}
}
