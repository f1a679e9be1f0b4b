using UnityEngine;

public class ParticleAutoDestroyer : MonoBehaviour
{
	private ParticleSystem[] particleSystems;

	void Start()
	{
		particleSystems = GetComponentsInChildren<ParticleSystem>();
	}

	void Update()
	{
		foreach (ParticleSystem particleSystem in particleSystems)
		{
			if (particleSystem.IsAlive(true))
			{
				return;
			}
		}
		Destroy(gameObject);
	}
}
