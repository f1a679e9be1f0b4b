// Stand-in for the Unity engine: ParticleSystem. Nothing is simulated or drawn: it keeps its settings and the particles set on
// it, and follows Unity's play state on the game clock (Time.time): plays on activation when playOnAwake, emits for
// main.duration (for ever when looping), stays alive main.startLifetime longer; Stop/Pause/Clear/Play as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		float duration = 5f;
		bool looping = true;
		bool playOnAwake = true;
		int maxParticles = 1000;
		MinMaxCurve startLifetime = 5f, startRotation;
		MinMaxCurve rotationX, rotationY, rotationZ;

		bool wasActive, started, stopped, paused;
		float emitEnd, aliveUntil, pausedAt;
		Particle[] stored = new Particle[0];
		readonly Dictionary<ParticleSystemCustomData, List<Vector4>> customData = new Dictionary<ParticleSystemCustomData, List<Vector4>>();

		public MainModule main { get { return new MainModule(this); } }
		public RotationOverLifetimeModule rotationOverLifetime { get { return new RotationOverLifetimeModule(this); } }

		public bool isPlaying { get { Sync(); return started && !stopped && !paused && Time.time < aliveUntil; } }
		public int particleCount { get { Sync(); return Alive() ? stored.Length : 0; } }

		bool Alive() { return started && (paused || Time.time < aliveUntil); }

		/// <summary>Starts a system with playOnAwake when its object has become active; an inactive object's system is dead.</summary>
		void Sync()
		{
			bool active = gameObject.activeInHierarchy;
			if (active && !wasActive && playOnAwake)
				Begin();
			else if (!active && wasActive)
				started = paused = false;
			wasActive = active;
		}

		void Begin()
		{
			started = true;
			stopped = paused = false;
			emitEnd = looping ? float.PositiveInfinity : Time.time + duration;
			aliveUntil = emitEnd + startLifetime.constant;
		}

		List<ParticleSystem> Systems(bool withChildren)
		{
			return withChildren ? new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>()) : new List<ParticleSystem> { this };
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.Sync();
				if (ps.paused)
				{
					float shift = Time.time - ps.pausedAt;
					ps.emitEnd += shift;
					ps.aliveUntil += shift;
					ps.paused = false;
				}
				else if (!ps.isPlaying)
					ps.Begin();
			}
		}

		/// <summary>Stops emitting; particles already out live on for their lifetime.</summary>
		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.Sync();
				if (!ps.started || ps.stopped)
					continue;
				if (ps.paused)
					ps.Play(false);
				ps.stopped = true;
				ps.emitEnd = Math.Min(ps.emitEnd, Time.time);
				ps.aliveUntil = Math.Min(ps.aliveUntil, Time.time + ps.startLifetime.constant);
			}
		}

		public void Pause(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.Sync();
				if (ps.started && !ps.paused && Time.time < ps.aliveUntil)
				{
					ps.paused = true;
					ps.pausedAt = Time.time;
				}
			}
		}

		/// <summary>Removes all particles; a stopped system is then dead.</summary>
		public void Clear(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.Sync();
				ps.stored = new Particle[0];
				ps.customData.Clear();
				if (ps.stopped)
					ps.aliveUntil = Math.Min(ps.aliveUntil, Time.time);
			}
		}

		/// <summary>Whether the system (or one below it) is emitting or still has particles.</summary>
		public bool IsAlive(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.Sync();
				if (ps.Alive())
					return true;
			}
			return false;
		}

		public int GetParticles(Particle[] particles)
		{
			int count = Math.Min(particleCount, particles.Length);
			Array.Copy(stored, particles, count);
			return count;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			stored = new Particle[Math.Min(Math.Min(size, particles.Length), maxParticles)];
			Array.Copy(particles, stored, stored.Length);
		}

		/// <summary>Fills the list with one value per live particle of the stream (zero where none was set).</summary>
		public int GetCustomParticleData(List<Vector4> customData, ParticleSystemCustomData streamIndex)
		{
			List<Vector4> kept;
			this.customData.TryGetValue(streamIndex, out kept);
			customData.Clear();
			for (int i = 0; i < particleCount; i++)
				customData.Add(kept != null && i < kept.Count ? kept[i] : Vector4.zero);
			return customData.Count;
		}

		public void SetCustomParticleData(List<Vector4> customData, ParticleSystemCustomData streamIndex)
		{
			this.customData[streamIndex] = new List<Vector4>(customData);
		}

		/// <summary>One particle's state.</summary>
		public struct Particle
		{
			public Vector3 position { get; set; }
			public float remainingLifetime { get; set; }
			public float startLifetime { get; set; }
			public uint randomSeed { get; set; }
		}

		/// <summary>A value given as a constant (curves are not kept).</summary>
		[Serializable]
		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant) { this.constant = constant; }

			public float constant { get; set; }

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		/// <summary>The system's main settings; the struct writes through to its system.</summary>
		public struct MainModule
		{
			readonly ParticleSystem system;

			internal MainModule(ParticleSystem system) { this.system = system; }

			public float duration { get { return system.duration; } set { system.duration = value; } }
			public bool loop { get { return system.looping; } set { system.looping = value; } }
			public bool playOnAwake { get { return system.playOnAwake; } set { system.playOnAwake = value; } }
			public int maxParticles { get { return system.maxParticles; } set { system.maxParticles = value; } }
			public MinMaxCurve startLifetime { get { return system.startLifetime; } set { system.startLifetime = value; } }
			public MinMaxCurve startRotation { get { return system.startRotation; } set { system.startRotation = value; } }
		}

		/// <summary>Rotation speed over each particle's life; the struct writes through to its system.</summary>
		public struct RotationOverLifetimeModule
		{
			readonly ParticleSystem system;

			internal RotationOverLifetimeModule(ParticleSystem system) { this.system = system; }

			public MinMaxCurve x { get { return system.rotationX; } set { system.rotationX = value; } }
			public MinMaxCurve y { get { return system.rotationY; } set { system.rotationY = value; } }
			public MinMaxCurve z { get { return system.rotationZ; } set { system.rotationZ = value; } }
		}
	}
}
