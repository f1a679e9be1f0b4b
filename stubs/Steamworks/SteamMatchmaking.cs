// Stand-in for Steamworks: SteamMatchmaking, lobbies that a game creates with data, lists by data, joins and leaves, and messages
// between a lobby's members. Create, list and join answer through SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
	public static class SteamMatchmaking
	{
		private static Dictionary<string, string> listFilters = new Dictionary<string, string>();

		public static void CreateLobby(int maxMembers, Action<CSteamID> onCreated)
		{
			SteamAPI.Queue(() => onCreated(SteamAPI.Locked(() =>
			{
				LobbyFile lobby = new LobbyFile { Id = new CSteamID((ulong)DateTime.UtcNow.Ticks), MaxMembers = maxMembers };
				while (File.Exists(LobbyFile.PathOf(lobby.Id)))
				{
					lobby.Id = new CSteamID(lobby.Id.m_SteamID + 1);
				}
				lobby.Members.Add(SteamAPI.User);
				lobby.Write();
				return lobby.Id;
			})));
		}

		// Only the owner may set a lobby's data.
		public static bool SetLobbyData(CSteamID id, string key, string value)
		{
			return SteamAPI.Locked(() =>
			{
				LobbyFile lobby = LobbyFile.Read(id);
				if (lobby == null || lobby.Members[0] != SteamAPI.User)
				{
					return false;
				}
				lobby.Data[key] = value;
				lobby.Write();
				return true;
			});
		}

		// The next RequestLobbyList lists only lobbies whose data has key=value.
		public static void AddRequestLobbyListStringFilter(string key, string value)
		{
			listFilters[key] = value;
		}

		// Lobbies with room for one more, oldest first, that this user is not in.
		public static void RequestLobbyList(int maxResults, Action<CSteamID[]> onListed)
		{
			Dictionary<string, string> filters = listFilters;
			listFilters = new Dictionary<string, string>();
			SteamAPI.Queue(() => onListed(SteamAPI.Locked(() =>
			{
				List<CSteamID> found = new List<CSteamID>();
				foreach (CSteamID id in LobbyFile.All())
				{
					LobbyFile lobby = LobbyFile.Read(id);
					if (found.Count < maxResults && lobby != null && lobby.Members.Count < lobby.MaxMembers && !lobby.Members.Contains(SteamAPI.User) && Matches(lobby, filters))
					{
						found.Add(id);
					}
				}
				return found.ToArray();
			})));
		}

		public static void JoinLobby(CSteamID id, Action<bool> onEntered)
		{
			SteamAPI.Queue(() => onEntered(SteamAPI.Locked(() =>
			{
				LobbyFile lobby = LobbyFile.Read(id);
				if (lobby == null || lobby.Members.Count >= lobby.MaxMembers)
				{
					return false;
				}
				lobby.Members.Add(SteamAPI.User);
				lobby.Write();
				return true;
			})));
		}

		public static void LeaveLobby(CSteamID id)
		{
			SteamAPI.Locked(() => Leave(id));
		}

		// The owner comes first; empty once the lobby is gone.
		public static CSteamID[] GetLobbyMembers(CSteamID id)
		{
			return SteamAPI.Locked(() =>
			{
				LobbyFile lobby = LobbyFile.Read(id);
				return lobby == null ? new CSteamID[0] : lobby.Members.ToArray();
			});
		}

		// False when the receiver is not in the lobby.
		public static bool SendLobbyMessage(CSteamID id, CSteamID to, byte[] data, int size)
		{
			return SteamAPI.Locked(() =>
			{
				LobbyFile lobby = LobbyFile.Read(id);
				if (lobby == null || !lobby.Members.Contains(to))
				{
					return false;
				}
				using (FileStream inbox = new FileStream(LobbyFile.InboxOf(id, to), FileMode.Append))
				{
					BinaryWriter writer = new BinaryWriter(inbox);
					writer.Write(SteamAPI.User.m_SteamID);
					writer.Write(size);
					writer.Write(data, 0, size);
					writer.Flush();
				}
				return true;
			});
		}

		// The messages sent to this user in the lobby since the last call, in the order they were sent.
		public static SteamLobbyMessage[] ReceiveLobbyMessages(CSteamID id)
		{
			string path = LobbyFile.InboxOf(id, SteamAPI.User);
			if (!File.Exists(path))
			{
				return new SteamLobbyMessage[0];
			}
			byte[] bytes = SteamAPI.Locked(() =>
			{
				if (!File.Exists(path))
				{
					return new byte[0];
				}
				byte[] content = File.ReadAllBytes(path);
				File.Delete(path);
				return content;
			});
			List<SteamLobbyMessage> messages = new List<SteamLobbyMessage>();
			BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
			while (reader.BaseStream.Position < bytes.Length)
			{
				CSteamID from = new CSteamID(reader.ReadUInt64());
				messages.Add(new SteamLobbyMessage { From = from, Data = reader.ReadBytes(reader.ReadInt32()) });
			}
			return messages.ToArray();
		}

		// A game that starts is in no lobby, even if one of an earlier game of the same user is still kept.
		internal static void LeaveAllLobbies()
		{
			SteamAPI.Locked(() =>
			{
				foreach (CSteamID id in LobbyFile.All())
				{
					Leave(id);
				}
			});
		}

		private static void Leave(CSteamID id)
		{
			LobbyFile lobby = LobbyFile.Read(id);
			if (lobby == null || !lobby.Members.Remove(SteamAPI.User))
			{
				return;
			}
			File.Delete(LobbyFile.InboxOf(id, SteamAPI.User));
			if (lobby.Members.Count == 0)
			{
				lobby.Delete();
			}
			else
			{
				lobby.Write();
			}
		}

		private static bool Matches(LobbyFile lobby, Dictionary<string, string> filters)
		{
			foreach (KeyValuePair<string, string> filter in filters)
			{
				string value;
				if (!lobby.Data.TryGetValue(filter.Key, out value) || value != filter.Value)
				{
					return false;
				}
			}
			return true;
		}
	}
}
