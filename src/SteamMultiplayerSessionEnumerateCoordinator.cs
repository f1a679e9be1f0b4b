using System.Collections.Generic;
using Steamworks;

namespace Pellatia.Online
{
	// Sessions are found as Steam lobbies whose data equals every filter.
	public class SteamMultiplayerSessionEnumerateCoordinator : IOnlineMultiplayerSessionEnumerateCoordinator
	{
		private OnlineMultiplayerSessionEnumerateCallback m_callback;
		private int m_request;

		public bool IsIdle()
		{
			return m_callback == null;
		}

		public bool Start(OnlineMultiplayerLocalUserId localUser, List<OnlineMultiplayerSessionPropertySearchValue> filters, uint maxSessions, OnlineMultiplayerSessionEnumerateCallback callback)
		{
			if (!IsIdle())
			{
				return false;
			}
			foreach (OnlineMultiplayerSessionPropertySearchValue filter in filters)
			{
				SteamMatchmaking.AddRequestLobbyListStringFilter(filter.m_property.m_name, filter.m_value.ToString());
			}
			m_callback = callback;
			int request = ++m_request;
			SteamMatchmaking.RequestLobbyList((int)maxSessions, lobbies => OnLobbyList(request, lobbies));
			return true;
		}

		public void Cancel()
		{
			m_callback = null;
			m_request++;
		}

		private void OnLobbyList(int request, CSteamID[] lobbies)
		{
			if (request != m_request)
			{
				return;
			}
			OnlineMultiplayerSessionEnumerateCallback callback = m_callback;
			m_callback = null;
			List<OnlineMultiplayerSessionEnumeratedRoom> rooms = new List<OnlineMultiplayerSessionEnumeratedRoom>();
			foreach (CSteamID lobby in lobbies)
			{
				rooms.Add(new OnlineMultiplayerSessionEnumeratedRoom { m_lobby = lobby });
			}
			callback(rooms, true);
		}
	}
}
