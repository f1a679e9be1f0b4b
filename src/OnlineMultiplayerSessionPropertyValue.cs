namespace Pellatia.Online
{
	public class OnlineMultiplayerSessionPropertyValue
	{
		public OnlineMultiplayerSessionProperty m_property;
		public uint m_value;
	}
}
