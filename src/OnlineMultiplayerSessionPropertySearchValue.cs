namespace Pellatia.Online
{
	public class OnlineMultiplayerSessionPropertySearchValue
	{
		public enum Operator
		{
			eEquals
		}

		public OnlineMultiplayerSessionProperty m_property;
		public uint m_value;
		public Operator m_operator;
	}
}
