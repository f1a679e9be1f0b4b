/*
 * Signature for a handler that receives the identifier of a departing session user.
 */
namespace Pellatia.Online
{
	public delegate void OnlineMultiplayerSessionRemoteUserDisconnectionCallback(IOnlineMultiplayerSessionUserId leavingUserId);
}
