// Stand-in for the Unity engine: ParticleSystemCustomData, the per-particle custom data streams.
namespace UnityEngine
{
	public enum ParticleSystemCustomData
	{
		Custom1 = 0
	}
}
