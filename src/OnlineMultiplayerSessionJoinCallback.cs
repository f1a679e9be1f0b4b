/*
 * Receives a session join's result code, the reply bytes and their count.
 */
namespace Pellatia.Online
{
	public delegate void OnlineMultiplayerSessionJoinCallback(OnlineMultiplayerReturnCode<OnlineMultiplayerSessionJoinResult> result, byte[] replyData, int replyDataSize);
}
