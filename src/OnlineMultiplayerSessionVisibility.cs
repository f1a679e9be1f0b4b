/*
 * Four session visibility states; ePublic is zero, so it is the default value.
 */
namespace Pellatia.Online
{
	public enum OnlineMultiplayerSessionVisibility
	{
		ePublic,
		ePrivate,
		eMatchmaking,
		eClosed
	}
}
