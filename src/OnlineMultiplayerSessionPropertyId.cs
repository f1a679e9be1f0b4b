/*
 * Names which session property is meant: version or game mode.
 */
namespace Pellatia.Online
{
	public enum OnlineMultiplayerSessionPropertyId
	{
		eVersion,
		eGameMode
	}
}
