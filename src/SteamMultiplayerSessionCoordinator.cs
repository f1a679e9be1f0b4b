using System;
using System.Collections.Generic;
using Steamworks;

namespace Pellatia.Online
{
	// A session is a Steam lobby. A joiner enters it and asks the owner with a message; the owner decides and answers with one;
	// the game's data goes as lobby messages too. Each update reads the messages and watches who is still in the lobby.
	public class SteamMultiplayerSessionCoordinator : IOnlineMultiplayerSessionCoordinator
	{
		private enum EState
		{
			Idle,
			Creating,
			Entering,
			Joining,
			InSession
		}

		private enum EPacket : byte
		{
			JoinRequest,
			JoinReply,
			Data
		}

		private EState m_state;
		private int m_request;      // counts Leave calls, so that answers to an abandoned create or join are told apart
		private CSteamID m_lobby;
		private CSteamID m_owner;
		private List<SteamMultiplayerSessionUserId> m_members = new List<SteamMultiplayerSessionUserId>();

		private OnlineMultiplayerSessionCreateCallback m_createCallback;
		private OnlineMultiplayerSessionJoinDecisionCallback m_joinDecisionCallback;
		private OnlineMultiplayerSessionUserJoinedCallback m_userJoinedCallback;
		private OnlineMultiplayerSessionJoinCallback m_joinCallback;
		private OnlineMultiplayerSessionDisconnectionCallback m_disconnectionCallback;
		private OnlineMultiplayerSessionRemoteUserDisconnectionCallback m_remoteUserDisconnectionCallback;
		private OnlineMultiplayerSessionDataReceivedCallback m_dataReceivedCallback;

		public bool IsIdle()
		{
			return m_state == EState.Idle;
		}

		// Every lobby can be found by the enumeration, whatever the visibility; the game only creates matchmaking sessions.
		public bool Create(OnlineMultiplayerLocalUserId localUser, List<OnlineMultiplayerSessionPropertyValue> properties, OnlineMultiplayerSessionVisibility visibility, string customCategory, string[] customCategoryValues, OnlineMultiplayerSessionCreateCallback createCallback, OnlineMultiplayerSessionJoinDecisionCallback joinDecisionCallback, OnlineMultiplayerSessionUserJoinedCallback userJoinedCallback)
		{
			if (!IsIdle())
			{
				return false;
			}
			m_state = EState.Creating;
			m_createCallback = createCallback;
			m_joinDecisionCallback = joinDecisionCallback;
			m_userJoinedCallback = userJoinedCallback;
			int request = m_request;
			SteamMatchmaking.CreateLobby((int)OnlineMultiplayerConfig.MaxSessionMembers, lobby => OnLobbyCreated(request, lobby, properties));
			return true;
		}

		public bool Join(OnlineMultiplayerLocalUserId localUser, byte[] joinData, OnlineMultiplayerSessionInvite invite, OnlineMultiplayerSessionJoinCallback callback)
		{
			return Join(invite.m_lobby, joinData, callback);
		}

		public bool Join(OnlineMultiplayerLocalUserId localUser, byte[] joinData, OnlineMultiplayerSessionEnumeratedRoom room, OnlineMultiplayerSessionJoinCallback callback)
		{
			return Join(room.m_lobby, joinData, callback);
		}

		// Leaving calls none of the callbacks.
		public void Leave()
		{
			m_request++;
			if (m_state == EState.Joining || m_state == EState.InSession)
			{
				SteamMatchmaking.LeaveLobby(m_lobby);
			}
			m_state = EState.Idle;
			m_members.Clear();
		}

		public IOnlineMultiplayerSessionUserId[] Members()
		{
			return m_members.ToArray();
		}

		// Lobby messages always arrive, so every message is reliable.
		public bool SendData(IOnlineMultiplayerSessionUserId toUser, byte[] data, int dataSize, bool reliable)
		{
			return m_state == EState.InSession && Send(((SteamMultiplayerSessionUserId)toUser).SteamId, EPacket.Data, data, dataSize);
		}

		public void RegisterDisconnectionCallback(OnlineMultiplayerSessionDisconnectionCallback callback)
		{
			m_disconnectionCallback = callback;
		}

		public void RegisterRemoteUserDisconnectionCallback(OnlineMultiplayerSessionRemoteUserDisconnectionCallback callback)
		{
			m_remoteUserDisconnectionCallback = callback;
		}

		public void RegisterDataReceivedCallback(OnlineMultiplayerSessionDataReceivedCallback callback)
		{
			m_dataReceivedCallback = callback;
		}

		public void Update()
		{
			if (m_state != EState.Joining && m_state != EState.InSession)
			{
				return;
			}
			int request = m_request;
			foreach (SteamLobbyMessage message in SteamMatchmaking.ReceiveLobbyMessages(m_lobby))
			{
				OnMessage(message);
				if (request != m_request)
				{
					return;
				}
			}
			CheckMembers();
		}

		private bool Join(CSteamID lobby, byte[] joinData, OnlineMultiplayerSessionJoinCallback callback)
		{
			if (!IsIdle())
			{
				return false;
			}
			m_state = EState.Entering;
			m_lobby = lobby;
			m_joinCallback = callback;
			int request = m_request;
			SteamMatchmaking.JoinLobby(lobby, entered => OnLobbyEntered(request, lobby, entered, joinData));
			return true;
		}

		private void OnLobbyCreated(int request, CSteamID lobby, List<OnlineMultiplayerSessionPropertyValue> properties)
		{
			if (request != m_request)
			{
				SteamMatchmaking.LeaveLobby(lobby);
				return;
			}
			foreach (OnlineMultiplayerSessionPropertyValue property in properties)
			{
				SteamMatchmaking.SetLobbyData(lobby, property.m_property.m_name, property.m_value.ToString());
			}
			m_lobby = lobby;
			m_owner = SteamUser.GetSteamID();
			m_state = EState.InSession;
			m_members.Add(new SteamMultiplayerSessionUserId(m_owner, true));
			m_createCallback(new OnlineMultiplayerReturnCode<OnlineMultiplayerSessionCreateResult>(OnlineMultiplayerReturnCode<OnlineMultiplayerSessionCreateResult>.Code.eSuccess, OnlineMultiplayerSessionCreateResult.eSuccess));
		}

		private void OnLobbyEntered(int request, CSteamID lobby, bool entered, byte[] joinData)
		{
			if (request != m_request)
			{
				if (entered)
				{
					SteamMatchmaking.LeaveLobby(lobby);
				}
				return;
			}
			if (!entered)
			{
				FailJoin(OnlineMultiplayerSessionJoinResult.eSessionUnavailable);
				return;
			}
			m_state = EState.Joining;
			m_owner = SteamMatchmaking.GetLobbyMembers(lobby)[0];
			if (m_owner == SteamUser.GetSteamID() || !Send(m_owner, EPacket.JoinRequest, joinData, joinData.Length))
			{
				FailJoin(OnlineMultiplayerSessionJoinResult.eSessionUnavailable);
			}
		}

		private void OnMessage(SteamLobbyMessage message)
		{
			EPacket packet = (EPacket)message.Data[0];
			if (packet == EPacket.JoinRequest && m_state == EState.InSession && m_owner == SteamUser.GetSteamID())
			{
				SteamMultiplayerSessionUserId joiningUser = new SteamMultiplayerSessionUserId(message.From, false);
				byte[] replyData;
				int replyDataSize;
				OnlineMultiplayerSessionJoinResult result = m_joinDecisionCallback(joiningUser, Payload(message.Data, 1), out replyData, out replyDataSize);
				byte[] reply = new byte[replyDataSize + 1];
				reply[0] = (byte)result;
				if (replyDataSize > 0)
				{
					Array.Copy(replyData, 0, reply, 1, replyDataSize);
				}
				if (Send(message.From, EPacket.JoinReply, reply, reply.Length) && result == OnlineMultiplayerSessionJoinResult.eSuccess)
				{
					m_members.Add(joiningUser);
					m_userJoinedCallback(joiningUser);
				}
			}
			else if (packet == EPacket.JoinReply && m_state == EState.Joining)
			{
				OnlineMultiplayerSessionJoinResult result = (OnlineMultiplayerSessionJoinResult)message.Data[1];
				if (result != OnlineMultiplayerSessionJoinResult.eSuccess)
				{
					FailJoin(result);
					return;
				}
				m_state = EState.InSession;
				foreach (CSteamID member in SteamMatchmaking.GetLobbyMembers(m_lobby))
				{
					m_members.Add(new SteamMultiplayerSessionUserId(member, member == m_owner));
				}
				byte[] replyData = Payload(message.Data, 2);
				m_joinCallback(new OnlineMultiplayerReturnCode<OnlineMultiplayerSessionJoinResult>(OnlineMultiplayerReturnCode<OnlineMultiplayerSessionJoinResult>.Code.eSuccess, result), replyData, replyData.Length);
			}
			else if (packet == EPacket.Data && m_state == EState.InSession)
			{
				SteamMultiplayerSessionUserId fromUser = m_members.Find(member => member.SteamId == message.From);
				if (fromUser != null)
				{
					byte[] data = Payload(message.Data, 1);
					m_dataReceivedCallback(fromUser, data, data.Length);
				}
			}
		}

		// A joiner gives up when the owner leaves before answering; in a session, members who left are reported,
		// and losing the lobby ends the session.
		private void CheckMembers()
		{
			CSteamID[] inLobby = SteamMatchmaking.GetLobbyMembers(m_lobby);
			if (m_state == EState.Joining)
			{
				if (Array.IndexOf(inLobby, m_owner) < 0)
				{
					FailJoin(OnlineMultiplayerSessionJoinResult.eSessionUnavailable);
				}
				return;
			}
			if (Array.IndexOf(inLobby, SteamUser.GetSteamID()) < 0)
			{
				Leave();
				m_disconnectionCallback(new OnlineMultiplayerReturnCode<OnlineMultiplayerSessionDisconnectionResult>(OnlineMultiplayerReturnCode<OnlineMultiplayerSessionDisconnectionResult>.Code.eFailed, OnlineMultiplayerSessionDisconnectionResult.eSessionLost));
				return;
			}
			int request = m_request;
			for (int i = m_members.Count - 1; i >= 0 && request == m_request; i--)
			{
				SteamMultiplayerSessionUserId member = m_members[i];
				if (Array.IndexOf(inLobby, member.SteamId) < 0)
				{
					m_members.RemoveAt(i);
					m_remoteUserDisconnectionCallback(member);
				}
			}
		}

		private void FailJoin(OnlineMultiplayerSessionJoinResult result)
		{
			Leave();
			m_joinCallback(new OnlineMultiplayerReturnCode<OnlineMultiplayerSessionJoinResult>(OnlineMultiplayerReturnCode<OnlineMultiplayerSessionJoinResult>.Code.eFailed, result), null, 0);
		}

		private bool Send(CSteamID toUser, EPacket packet, byte[] data, int dataSize)
		{
			byte[] message = new byte[dataSize + 1];
			message[0] = (byte)packet;
			Array.Copy(data, 0, message, 1, dataSize);
			return SteamMatchmaking.SendLobbyMessage(m_lobby, toUser, message, message.Length);
		}

		private static byte[] Payload(byte[] message, int start)
		{
			byte[] payload = new byte[message.Length - start];
			Array.Copy(message, start, payload, 0, payload.Length);
			return payload;
		}
	}
}
