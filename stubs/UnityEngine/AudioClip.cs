// Stand-in for the Unity engine: AudioClip, sound data described by its length and sample rate (no samples are kept).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		AudioClip() { }

		public int samples { get; private set; }
		public int frequency { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}
}
