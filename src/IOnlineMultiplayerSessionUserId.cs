namespace Pellatia.Online
{
	public interface IOnlineMultiplayerSessionUserId
	{
		ulong UniqueId { get; }
		string DisplayName { get; }
		bool IsLocal { get; }
		bool IsHost { get; }
	}
}
