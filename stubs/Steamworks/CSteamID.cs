// Stand-in for Steamworks: CSteamID, the 64-bit id of a user or a lobby.
namespace Steamworks
{
	public struct CSteamID
	{
		public ulong m_SteamID;

		public CSteamID(ulong id)
		{
			m_SteamID = id;
		}

		public static bool operator ==(CSteamID a, CSteamID b) { return a.m_SteamID == b.m_SteamID; }
		public static bool operator !=(CSteamID a, CSteamID b) { return a.m_SteamID != b.m_SteamID; }
		public override bool Equals(object other) { return other is CSteamID && ((CSteamID)other).m_SteamID == m_SteamID; }
		public override int GetHashCode() { return m_SteamID.GetHashCode(); }
		public override string ToString() { return m_SteamID.ToString(); }
	}
}
