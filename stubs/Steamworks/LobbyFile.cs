// Stand-in for Steamworks: a lobby as kept in its file lobby-<id>.txt: the member limit, the members (owner first), then key=value data.
// Messages to a member wait in inbox-<lobby>-<member>.bin. Callers hold SteamAPI's lock.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
	internal class LobbyFile
	{
		public CSteamID Id;
		public int MaxMembers;
		public List<CSteamID> Members = new List<CSteamID>();
		public Dictionary<string, string> Data = new Dictionary<string, string>();

		public static string PathOf(CSteamID lobby)
		{
			return Path.Combine(SteamAPI.Root, "lobby-" + lobby + ".txt");
		}

		public static string InboxOf(CSteamID lobby, CSteamID member)
		{
			return Path.Combine(SteamAPI.Root, "inbox-" + lobby + "-" + member + ".bin");
		}

		// Members whose game is no longer running are dropped, as Steam drops users who went away; null once no one is left.
		public static LobbyFile Read(CSteamID id)
		{
			if (!File.Exists(PathOf(id)))
			{
				return null;
			}
			string[] lines = File.ReadAllLines(PathOf(id));
			LobbyFile lobby = new LobbyFile { Id = id, MaxMembers = int.Parse(lines[0]) };
			string[] members = lines[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string member in members)
			{
				CSteamID user = new CSteamID(ulong.Parse(member));
				if (SteamAPI.IsRunning(user))
				{
					lobby.Members.Add(user);
				}
			}
			for (int i = 2; i < lines.Length; i++)
			{
				int split = lines[i].IndexOf('=');
				lobby.Data[lines[i].Substring(0, split)] = lines[i].Substring(split + 1);
			}
			if (lobby.Members.Count == 0)
			{
				lobby.Delete();
				return null;
			}
			if (lobby.Members.Count != members.Length)
			{
				lobby.Write();
			}
			return lobby;
		}

		public static List<CSteamID> All()
		{
			List<CSteamID> lobbies = new List<CSteamID>();
			foreach (string path in Directory.GetFiles(SteamAPI.Root, "lobby-*.txt"))
			{
				string name = Path.GetFileNameWithoutExtension(path);
				lobbies.Add(new CSteamID(ulong.Parse(name.Substring("lobby-".Length))));
			}
			lobbies.Sort((a, b) => a.m_SteamID.CompareTo(b.m_SteamID));
			return lobbies;
		}

		public void Write()
		{
			List<string> lines = new List<string>();
			lines.Add(MaxMembers.ToString());
			lines.Add(string.Join(" ", Members));
			foreach (KeyValuePair<string, string> entry in Data)
			{
				lines.Add(entry.Key + "=" + entry.Value);
			}
			File.WriteAllLines(PathOf(Id), lines);
		}

		public void Delete()
		{
			File.Delete(PathOf(Id));
			foreach (string inbox in Directory.GetFiles(SteamAPI.Root, "inbox-" + Id + "-*.bin"))
			{
				File.Delete(inbox);
			}
		}
	}
}
