using System;
using System.Collections.Generic;

// The platform the game is sold on: its user, the user's stats and rating, and the leaderboards.
public abstract class AbstractPlatform
{
	// details: [0..5] monster id + 10000 * shift of the team, [6] character visuals, [7] victories, [8] losses.
	public delegate void OnGetUserRating(int rating, int[] details);

	private static AbstractPlatform instance;

	// Nothing picks another platform, so the game runs on Steam.
	public static AbstractPlatform Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new SteamPlatform();
			}
			return instance;
		}
	}

	public abstract bool AreOnlineFeaturesAvailable();

	// Names the user's folder for save games.
	public abstract string GetUniqueID();

	public abstract OnlinePlayerID GetOnlinePlayerID();

	public abstract void GetLeaderboardEntries(int season, int page, int entriesPerPage, Action<List<LeaderboardEntry>> callback);

	public abstract int GetLeaderboardEntriesCount(int season);

	public abstract void GetUserRating(OnGetUserRating callback);

	public abstract void SetUserRating(int rating, int[] details);

	public abstract bool GetUserStat(string name, out int value);

	public abstract void SetUserStat(string name, int value);

	public abstract void StoreStats();

	public abstract void GetBannedPlayers(Action<List<OnlinePlayerID>> callback);
}
