// Stand-in for Steamworks: SteamAPI, start-up and the callback pump. Everything Steam would keep is kept in files under one folder on
// this machine: STEAM_STANDIN_DIR, else "steam-standin" in the temp folder. Two games started here meet there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Steamworks
{
	public static class SteamAPI
	{
		// Ids handed out when STEAM_STANDIN_ID names none: the first one that no running game holds.
		private const ulong FirstUserId = 1000;

		internal static string Root;
		internal static CSteamID User;

		private static bool initDone;
		private static bool initResult;
		private static FileStream presence;
		private static List<Action> pending = new List<Action>();

		public static bool Init()
		{
			if (initDone)
			{
				return initResult;
			}
			initDone = true;
			try
			{
				Root = Environment.GetEnvironmentVariable("STEAM_STANDIN_DIR");
				if (string.IsNullOrEmpty(Root))
				{
					Root = Path.Combine(Path.GetTempPath(), "steam-standin");
				}
				Directory.CreateDirectory(Root);

				// A running game holds its user's presence file locked; so the same game gets the same id run after run,
				// and a second game started beside it gets the next one.
				string id = Environment.GetEnvironmentVariable("STEAM_STANDIN_ID");
				if (!string.IsNullOrEmpty(id))
				{
					User = new CSteamID(ulong.Parse(id));
					presence = TryLock(PresencePath(User));
				}
				else
				{
					for (ulong next = FirstUserId; presence == null; next++)
					{
						User = new CSteamID(next);
						presence = TryLock(PresencePath(User));
					}
				}

				string name = Environment.GetEnvironmentVariable("STEAM_STANDIN_NAME");
				File.WriteAllText(Path.Combine(Root, "name-" + User + ".txt"), string.IsNullOrEmpty(name) ? "Player " + User : name);
				SteamUserStats.Load();
				SteamMatchmaking.LeaveAllLobbies();
				initResult = true;
			}
			catch (IOException)
			{
				initResult = false;
			}
			catch (UnauthorizedAccessException)
			{
				initResult = false;
			}
			return initResult;
		}

		// Answers to requests are delivered here, one frame or more after the request, as Steam does.
		public static void RunCallbacks()
		{
			List<Action> due = pending;
			pending = new List<Action>();
			foreach (Action callback in due)
			{
				callback();
			}
		}

		internal static void Queue(Action callback)
		{
			pending.Add(callback);
		}

		// Runs work while this process holds the folder's lock file, so that games never see each other's half-written files.
		internal static T Locked<T>(Func<T> work)
		{
			FileStream lockFile;
			while ((lockFile = TryLock(Path.Combine(Root, "lock"))) == null)
			{
				Thread.Sleep(1);
			}
			try
			{
				return work();
			}
			finally
			{
				lockFile.Dispose();
			}
		}

		internal static void Locked(Action work)
		{
			Locked(() =>
			{
				work();
				return true;
			});
		}

		internal static bool IsRunning(CSteamID user)
		{
			if (user == User)
			{
				return true;
			}
			FileStream probe = TryLock(PresencePath(user));
			if (probe == null)
			{
				return true;
			}
			probe.Dispose();
			return false;
		}

		private static string PresencePath(CSteamID user)
		{
			return Path.Combine(Root, "presence-" + user + ".lock");
		}

		private static FileStream TryLock(string path)
		{
			try
			{
				return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
			}
			catch (IOException)
			{
				return null;
			}
		}
	}
}
