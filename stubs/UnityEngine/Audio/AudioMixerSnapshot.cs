// Stand-in for the Unity engine: AudioMixerSnapshot, a stored set of mixer settings.
namespace UnityEngine.Audio
{
	public class AudioMixerSnapshot : Object
	{
	}
}
