/*
 * Two session voice modes; eEnabled is zero, so it is the default value.
 */
namespace Pellatia.Online
{
	public enum OnlineMultiplayerSessionVoiceMode
	{
		eEnabled,
		eDisabled
	}
}
