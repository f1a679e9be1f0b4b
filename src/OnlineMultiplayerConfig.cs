namespace Pellatia.Online
{
	public static class OnlineMultiplayerConfig
	{
		// Sessions are only matched between games of the same version: major, minor, patch and build, a byte each.
		public static readonly uint CodeVersion = (uint)(GameController.GameVersionMajor << 24 | GameController.GameVersionMinor << 16 | GameController.GameVersionPatch << 8 | GameController.GameVersionBuild);
		public const uint MaxBrowsedSessionsToEnumerate = 10;
		public const uint MaxTransportMessageSize = 1024;
		// Online battles are one against one.
		public const uint MaxSessionMembers = 2;
	}
}
