// Stand-in for the Unity engine: ParticleSystem (particles that are emitted, move and age with the frames, no drawing), its renderer, legacy ParticleEmitter.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// ParticleSystem simulated in code with no drawing. Each frame update ages the particles,
	/// drops the expired ones, and applies gravity and velocity. While the system is playing, it
	/// also accumulates emissionRate over time, emits whole particles and carries the fraction to
	/// the next frame. New particles start at the origin in local space or at the transform
	/// position in world space, and move at startSpeed in a random direction over the whole sphere.
	/// </summary>
	public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public float size;
			public Color32 color;
			public float lifetime;
			public float startLifetime;
			public float rotation;
			public float angularVelocity;
		}

		/// <summary>
		/// Gravity is fixed at -9.81 on y here, whereas Unity's gravityModifier scales
		/// Physics.gravity.
		/// </summary>
		static readonly Vector3 Gravity = new Vector3(0f, -9.81f, 0f);
		static readonly System.Random random = new System.Random(1);

		List<Particle> particles = new List<Particle>();
		bool playing, paused;
		float emitted;
		// playOnAwake runs on the first frame of each instance (an Instantiate copy has another id).
		int awakeDoneFor;

		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public bool playOnAwake { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public float startSize { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float gravityModifier { get; set; }
		public int maxParticles { get; set; } = 1000;
		public ParticleSystemSimulationSpace simulationSpace { get; set; }
		public float time { get; set; }

		public bool isPlaying { get { return playing && !paused; } }
		public bool isPaused { get { return paused; } }
		public bool isStopped { get { return !playing && !paused; } }
		public int particleCount { get { return particles.Count; } }

		ParticleSystem[] WithChildren(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in WithChildren(withChildren))
			{
				if (!p.playing && !p.paused) { p.time = 0f; p.emitted = 0f; }
				p.playing = true;
				p.paused = false;
				p.awakeDoneFor = p.GetInstanceID();
			}
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in WithChildren(withChildren)) { p.playing = p.paused = false; p.time = 0f; } }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { foreach (ParticleSystem p in WithChildren(withChildren)) { p.paused = true; p.playing = true; } }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { foreach (ParticleSystem p in WithChildren(withChildren)) p.particles.Clear(); }

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Vector3 direction = RandomDirection();
				Add(new Particle
				{
					position = simulationSpace == ParticleSystemSimulationSpace.World ? transform.position : Vector3.zero,
					velocity = direction * startSpeed,
					size = startSize,
					color = startColor,
					lifetime = startLifetime,
					startLifetime = startLifetime,
				});
			}
		}
		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color)
		{
			Add(new Particle { position = position, velocity = velocity, size = size, lifetime = lifetime, startLifetime = lifetime, color = color });
		}
		void Add(Particle p) { if (particles.Count < maxParticles) particles.Add(p); }

		static Vector3 RandomDirection()
		{
			double z = random.NextDouble() * 2.0 - 1.0, a = random.NextDouble() * 2.0 * Math.PI, r = Math.Sqrt(1.0 - z * z);
			return new Vector3((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)), (float)z);
		}

		public int GetParticles(Particle[] particles)
		{
			if (particles == null) return 0;
			int n = Math.Min(particles.Length, this.particles.Count);
			this.particles.CopyTo(0, particles, 0, n);
			return n;
		}
		public void SetParticles(Particle[] particles, int size)
		{
			this.particles.Clear();
			if (particles == null) return;
			int n = Math.Min(Math.Min(size, particles.Length), maxParticles);
			for (int i = 0; i < n; i++) this.particles.Add(particles[i]);
		}

		internal override void EngineUpdate(float deltaTime)
		{
			if (awakeDoneFor != GetInstanceID())
			{
				awakeDoneFor = GetInstanceID();
				if (playOnAwake && !playing) Play(false);
			}
			if (paused) return;
			for (int i = particles.Count - 1; i >= 0; i--)
			{
				Particle p = particles[i];
				p.lifetime -= deltaTime;
				if (p.lifetime <= 0f) { particles.RemoveAt(i); continue; }
				p.velocity += Gravity * (gravityModifier * deltaTime);
				p.position += p.velocity * deltaTime;
				p.rotation += p.angularVelocity * deltaTime;
				particles[i] = p;
			}
			if (!playing) return;
			float before = time;
			time += deltaTime;
			bool emitting = loop || before < duration;
			if (emitting)
			{
				float span = loop ? deltaTime : Mathf.Min(time, duration) - before;
				emitted += emissionRate * span;
				int count = (int)emitted;
				emitted -= count;
				Emit(count);
				if (loop && duration > 0f) time = Mathf.Repeat(time, duration);
			}
			else if (particles.Count == 0) { playing = false; time = 0f; }
		}
	}

	public sealed class ParticleSystemRenderer : Renderer { }

	// Legacy particles (Unity 3): a count of particles with a remaining energy each.
	public class ParticleEmitter : Component
	{
		static readonly System.Random random = new System.Random(2);
		/// <summary>
		/// Only each particle's remaining energy is kept, with no position, velocity or size as
		/// Unity's legacy emitter tracks, so minSize and maxSize have no effect.
		/// </summary>
		List<float> energies = new List<float>();
		float emitted;

		public bool emit { get; set; } = true;
		public float minSize { get; set; } = 0.1f;
		public float maxSize { get; set; } = 0.1f;
		public float minEnergy { get; set; } = 3f;
		public float maxEnergy { get; set; } = 3f;
		public float minEmission { get; set; } = 50f;
		public float maxEmission { get; set; } = 50f;
		public int particleCount { get { return energies.Count; } }

		public void Emit() { Emit((int)Mathf.Lerp(minEmission, maxEmission, (float)random.NextDouble())); }
		public void Emit(int count) { for (int i = 0; i < count; i++) energies.Add(Mathf.Lerp(minEnergy, maxEnergy, (float)random.NextDouble())); }

		internal override void EngineUpdate(float deltaTime)
		{
			for (int i = energies.Count - 1; i >= 0; i--)
			{
				energies[i] -= deltaTime;
				if (energies[i] <= 0f) energies.RemoveAt(i);
			}
			if (!emit) return;
			emitted += (minEmission + maxEmission) * 0.5f * deltaTime;
			int count = (int)emitted;
			emitted -= count;
			Emit(count);
		}
	}
}
