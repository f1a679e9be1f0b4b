using System.Collections.Generic;

namespace Pellatia.Online
{
	public delegate void OnlineMultiplayerSessionEnumerateCallback(List<OnlineMultiplayerSessionEnumeratedRoom> availableSessions, bool requestSuccessful);
}
