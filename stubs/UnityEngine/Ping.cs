// Stand-in for the Unity engine: Ping, an ICMP echo. The game names its target; a setting points the echo at this machine
// instead (UNITY_PING_ADDRESS, default 127.0.0.1), so nothing is sent anywhere else. time is the round trip in whole
// milliseconds, rounded up; an echo that fails is done with time -1.
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class Ping
	{
		readonly Task<int> echo;

		public Ping(string address)
		{
			string target = Environment.GetEnvironmentVariable("UNITY_PING_ADDRESS");
			echo = Echo(string.IsNullOrEmpty(target) ? "127.0.0.1" : target);
		}

		static async Task<int> Echo(string target)
		{
			Stopwatch clock = Stopwatch.StartNew();
			try
			{
				using (var ping = new System.Net.NetworkInformation.Ping())
				{
					PingReply reply = await ping.SendPingAsync(target, 2000);
					return reply.Status == IPStatus.Success ? (int)Math.Ceiling(clock.Elapsed.TotalMilliseconds) : -1;
				}
			}
			catch (Exception)
			{
				return -1;
			}
		}

		public bool isDone { get { return echo.IsCompleted; } }
		/// <summary>Round-trip time in milliseconds; -1 while no answer has come.</summary>
		public int time { get { return echo.IsCompleted ? echo.Result : -1; } }
	}
}
