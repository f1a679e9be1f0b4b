using System.Collections.Generic;

namespace Pellatia.Online
{
	public interface IOnlineMultiplayerSessionEnumerateCoordinator
	{
		bool IsIdle();
		bool Start(OnlineMultiplayerLocalUserId localUser, List<OnlineMultiplayerSessionPropertySearchValue> filters, uint maxSessions, OnlineMultiplayerSessionEnumerateCallback callback);
		void Cancel();
	}
}
