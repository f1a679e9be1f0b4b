/*
 * Chooses a joining user's result from their data and returns reply bytes and their length.
 */
namespace Pellatia.Online
{
	public delegate OnlineMultiplayerSessionJoinResult OnlineMultiplayerSessionJoinDecisionCallback(IOnlineMultiplayerSessionUserId joiningUserId, byte[] joiningUserData, out byte[] replyData, out int replyDataSize);
}
