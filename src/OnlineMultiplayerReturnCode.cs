namespace Pellatia.Online
{
	public class OnlineMultiplayerReturnCode<T>
	{
		public enum Code
		{
			eSuccess,
			eFailed
		}

		public Code m_returnCode;
		public T m_result;

		public OnlineMultiplayerReturnCode(Code returnCode, T result)
		{
			m_returnCode = returnCode;
			m_result = result;
		}

		// Returns true when the platform showed the error itself; Steam has no error dialogs of its own, so the game shows its message.
		public bool DisplayPlatformSpecificError(bool blocking)
		{
			return false;
		}
	}
}
