using System.Collections.Generic;
using UnityEngine;

public abstract class ParticleModifier : MonoBehaviour
{
	protected ParticleSystem pSystem;
	protected ParticleSystem.Particle[] particles;
	protected List<Vector4> customData1 = new List<Vector4>();

	// random seeds of the particles seen in the last frame
	private HashSet<uint> knownParticles = new HashSet<uint>();
	private HashSet<uint> aliveParticles = new HashSet<uint>();

	private void Awake()
	{
		pSystem = GetComponent<ParticleSystem>();
		particles = new ParticleSystem.Particle[pSystem.main.maxParticles];
	}

	private void LateUpdate()
	{
		int particlesAlive = pSystem.GetParticles(particles);
		pSystem.GetCustomParticleData(customData1, ParticleSystemCustomData.Custom1);

		aliveParticles.Clear();
		for (int i = 0; i < particlesAlive; i++)
		{
			aliveParticles.Add(particles[i].randomSeed);
			if (!knownParticles.Contains(particles[i].randomSeed))
			{
				OnNewParticleCreated(i);
			}
		}
		HashSet<uint> swap = knownParticles;
		knownParticles = aliveParticles;
		aliveParticles = swap;

		UpdateParticles(particlesAlive);

		pSystem.SetCustomParticleData(customData1, ParticleSystemCustomData.Custom1);
		pSystem.SetParticles(particles, particlesAlive);
	}

	protected virtual void OnNewParticleCreated(int index)
	{
	}

	protected virtual void UpdateParticles(int particlesAlive)
	{
	}
}
