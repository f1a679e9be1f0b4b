using System.Collections.Generic;

namespace Pellatia.Online
{
	public interface IOnlineMultiplayerSessionCoordinator
	{
		bool IsIdle();
		bool Create(OnlineMultiplayerLocalUserId localUser, List<OnlineMultiplayerSessionPropertyValue> properties, OnlineMultiplayerSessionVisibility visibility, string customCategory, string[] customCategoryValues, OnlineMultiplayerSessionCreateCallback createCallback, OnlineMultiplayerSessionJoinDecisionCallback joinDecisionCallback, OnlineMultiplayerSessionUserJoinedCallback userJoinedCallback);
		bool Join(OnlineMultiplayerLocalUserId localUser, byte[] joinData, OnlineMultiplayerSessionInvite invite, OnlineMultiplayerSessionJoinCallback callback);
		bool Join(OnlineMultiplayerLocalUserId localUser, byte[] joinData, OnlineMultiplayerSessionEnumeratedRoom room, OnlineMultiplayerSessionJoinCallback callback);
		void Leave();
		IOnlineMultiplayerSessionUserId[] Members();
		bool SendData(IOnlineMultiplayerSessionUserId toUser, byte[] data, int dataSize, bool reliable);
		void RegisterDisconnectionCallback(OnlineMultiplayerSessionDisconnectionCallback callback);
		void RegisterRemoteUserDisconnectionCallback(OnlineMultiplayerSessionRemoteUserDisconnectionCallback callback);
		void RegisterDataReceivedCallback(OnlineMultiplayerSessionDataReceivedCallback callback);
	}
}
