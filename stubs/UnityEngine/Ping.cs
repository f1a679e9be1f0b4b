// Stand-in for the Unity engine: Ping, an ICMP echo; nothing is reachable here, so it never completes.
namespace UnityEngine
{
	public sealed class Ping
	{
		public Ping(string address) { ip = address; }

		public string ip { get; private set; }
		public bool isDone { get { return false; } }
		/// <summary>Round-trip time in milliseconds; -1 while no answer has come.</summary>
		public int time { get { return -1; } }
	}
}
