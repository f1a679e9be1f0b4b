// Stand-in for Steamworks: a message one lobby member sent another.
namespace Steamworks
{
	public struct SteamLobbyMessage
	{
		public CSteamID From;
		public byte[] Data;
	}
}
