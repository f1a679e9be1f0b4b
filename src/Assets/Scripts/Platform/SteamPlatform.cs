using System;
using System.Collections.Generic;
using Steamworks;

// Steam as the platform. A season's ratings are the scores of its leaderboard, with the rating details kept beside each score;
// banned players are kept on the leaderboard of season 0. Answers come through SteamAPI.RunCallbacks, which OnlinePlatformManager runs each frame.
public class SteamPlatform : AbstractPlatform
{
	// The rating of a player who has no result in the season yet: the bottom of the Bronze division.
	private const int StartRating = 1000;
	private const int RatingDetailsCount = 9;
	private const int TeamSize = 6;

	private readonly bool onlineFeaturesAvailable;

	public SteamPlatform()
	{
		onlineFeaturesAvailable = SteamAPI.Init();
	}

	public override bool AreOnlineFeaturesAvailable()
	{
		return onlineFeaturesAvailable;
	}

	public override string GetUniqueID()
	{
		return SteamUser.GetSteamID().ToString();
	}

	public override OnlinePlayerID GetOnlinePlayerID()
	{
		return new OnlinePlayerID(SteamUser.GetSteamID().m_SteamID);
	}

	public override void GetLeaderboardEntries(int season, int page, int entriesPerPage, Action<List<LeaderboardEntry>> callback)
	{
		SteamUserStats.DownloadLeaderboardEntries(Utils.GetLeaderboardName(season), page * entriesPerPage, entriesPerPage, downloaded =>
		{
			List<LeaderboardEntry> entries = new List<LeaderboardEntry>();
			foreach (SteamLeaderboardEntry entry in downloaded)
			{
				entries.Add(new LeaderboardEntry
				{
					Name = SteamFriends.GetFriendPersonaName(entry.User),
					PlayerID = new OnlinePlayerID(entry.User.m_SteamID),
					CharacterVisuals = (ECharacterVisuals)entry.Details[TeamSize],
					Rating = entry.Score,
					Wins = entry.Details[(int)ERating.Victories],
					Losses = entry.Details[(int)ERating.Losses],
					Data = entry.Details
				});
			}
			callback(entries);
		});
	}

	public override int GetLeaderboardEntriesCount(int season)
	{
		return SteamUserStats.GetLeaderboardEntryCount(Utils.GetLeaderboardName(season));
	}

	public override void GetUserRating(OnGetUserRating callback)
	{
		SteamUserStats.DownloadLeaderboardEntriesForUsers(Utils.GetLeaderboardName(GameController.CurrentSeason), new[] { SteamUser.GetSteamID() }, downloaded =>
		{
			if (downloaded.Length > 0)
			{
				callback(downloaded[0].Score, downloaded[0].Details);
				return;
			}
			int[] details = new int[RatingDetailsCount];
			for (int i = 0; i < TeamSize; i++)
			{
				details[i] = -1;
			}
			callback(StartRating, details);
		});
	}

	public override void SetUserRating(int rating, int[] details)
	{
		SteamUserStats.UploadLeaderboardScore(Utils.GetLeaderboardName(GameController.CurrentSeason), rating, details);
	}

	public override bool GetUserStat(string name, out int value)
	{
		return SteamUserStats.GetStat(name, out value);
	}

	public override void SetUserStat(string name, int value)
	{
		SteamUserStats.SetStat(name, value);
	}

	public override void StoreStats()
	{
		SteamUserStats.StoreStats();
	}

	// Each entry of the banned players' board keeps a list of player ids in its details.
	public override void GetBannedPlayers(Action<List<OnlinePlayerID>> callback)
	{
		SteamUserStats.DownloadLeaderboardEntries(Utils.GetLeaderboardName(0), 0, int.MaxValue, downloaded =>
		{
			List<OnlinePlayerID> bannedPlayers = new List<OnlinePlayerID>();
			foreach (SteamLeaderboardEntry entry in downloaded)
			{
				Utils.ConstructBannedPlayersList(bannedPlayers, entry.Details);
			}
			callback(bannedPlayers);
		});
	}
}
