// Stand-in for the Unity engine: AudioMixer, a mixer whose exposed parameters keep the values set on them.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

		/// <summary>Sets an exposed parameter (e.g. a volume in dB).</summary>
		public bool SetFloat(string name, float value)
		{
			parameters[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }
	}
}
