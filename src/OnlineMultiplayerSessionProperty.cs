namespace Pellatia.Online
{
	// A session property as the platform knows it: the key its value is stored under.
	public class OnlineMultiplayerSessionProperty
	{
		public string m_name;
	}
}
