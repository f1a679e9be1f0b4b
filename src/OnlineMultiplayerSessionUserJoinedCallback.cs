/*
 * Signature for a handler that receives the identifier of a newly joined session user.
 */
namespace Pellatia.Online
{
	public delegate void OnlineMultiplayerSessionUserJoinedCallback(IOnlineMultiplayerSessionUserId joiningUserId);
}
