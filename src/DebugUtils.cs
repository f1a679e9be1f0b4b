using System.Diagnostics;

namespace Pellatia.Online
{
	public static class DebugUtils
	{
		// Checked only in files that define DEBUG_UTILS.
		[Conditional("DEBUG_UTILS")]
		public static void Assert(bool condition, string message)
		{
			if (!condition)
			{
				UnityEngine.Debug.LogError("Assertion failed: " + message);
			}
		}

		public static void LogError(string message)
		{
			UnityEngine.Debug.LogError(message);
		}
	}
}
