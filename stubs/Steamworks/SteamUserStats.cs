// Stand-in for Steamworks: SteamUserStats, the user's stats (stats-<user>.txt) and leaderboards (board-<name>.txt, a line per user:
// id, score, details). Downloads answer through SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Steamworks
{
	public static class SteamUserStats
	{
		private static Dictionary<string, int> stats;

		// Every stat exists and starts at 0; false only while Steam is not running.
		public static bool GetStat(string name, out int value)
		{
			value = 0;
			if (stats == null)
			{
				return false;
			}
			stats.TryGetValue(name, out value);
			return true;
		}

		public static bool SetStat(string name, int value)
		{
			if (stats == null)
			{
				return false;
			}
			stats[name] = value;
			return true;
		}

		// Set stats are kept only once stored.
		public static bool StoreStats()
		{
			if (stats == null)
			{
				return false;
			}
			File.WriteAllLines(StatsPath(), stats.Select(stat => stat.Key + "=" + stat.Value));
			return true;
		}

		// The user's one entry on the board is replaced.
		public static void UploadLeaderboardScore(string board, int score, int[] details)
		{
			SteamAPI.Locked(() =>
			{
				List<SteamLeaderboardEntry> entries = ReadBoard(board);
				entries.RemoveAll(entry => entry.User == SteamAPI.User);
				entries.Add(new SteamLeaderboardEntry { User = SteamAPI.User, Score = score, Details = details });
				File.WriteAllLines(BoardPath(board), entries.Select(entry => entry.User + " " + entry.Score + " " + string.Join(" ", entry.Details)));
			});
		}

		public static int GetLeaderboardEntryCount(string board)
		{
			return SteamAPI.Locked(() => ReadBoard(board).Count);
		}

		// Entries from the start-th best score on.
		public static void DownloadLeaderboardEntries(string board, int start, int count, Action<SteamLeaderboardEntry[]> onDownloaded)
		{
			SteamAPI.Queue(() => onDownloaded(SteamAPI.Locked(() => ReadBoard(board).Skip(start).Take(count).ToArray())));
		}

		public static void DownloadLeaderboardEntriesForUsers(string board, CSteamID[] users, Action<SteamLeaderboardEntry[]> onDownloaded)
		{
			SteamAPI.Queue(() => onDownloaded(SteamAPI.Locked(() => ReadBoard(board).Where(entry => users.Contains(entry.User)).ToArray())));
		}

		internal static void Load()
		{
			stats = new Dictionary<string, int>();
			if (File.Exists(StatsPath()))
			{
				foreach (string line in File.ReadAllLines(StatsPath()))
				{
					int split = line.LastIndexOf('=');
					stats[line.Substring(0, split)] = int.Parse(line.Substring(split + 1));
				}
			}
		}

		// Best score first.
		private static List<SteamLeaderboardEntry> ReadBoard(string board)
		{
			List<SteamLeaderboardEntry> entries = new List<SteamLeaderboardEntry>();
			if (File.Exists(BoardPath(board)))
			{
				foreach (string line in File.ReadAllLines(BoardPath(board)))
				{
					string[] fields = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					entries.Add(new SteamLeaderboardEntry { User = new CSteamID(ulong.Parse(fields[0])), Score = int.Parse(fields[1]), Details = fields.Skip(2).Select(int.Parse).ToArray() });
				}
			}
			return entries.OrderByDescending(entry => entry.Score).ToList();
		}

		private static string StatsPath()
		{
			return Path.Combine(SteamAPI.Root, "stats-" + SteamAPI.User + ".txt");
		}

		private static string BoardPath(string board)
		{
			return Path.Combine(SteamAPI.Root, "board-" + board + ".txt");
		}
	}
}
