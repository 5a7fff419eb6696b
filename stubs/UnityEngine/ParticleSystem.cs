// Stand-in for Unity's UnityEngine.ParticleSystem (engine stand-in, not the real engine).
// Draws nothing. Emitted particles are kept and age with Time.time (moving by their velocity) until
// their lifetime runs out; a playing system does not emit by itself.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float rotation { get; set; }
			public float angularVelocity { get; set; }
			public float size { get; set; }
			// Remaining lifetime.
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
			public Color32 color { get; set; }
		}

		private List<Particle> _particles = new List<Particle>();
		private float _simulatedTime = float.NaN;

		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public int maxParticles { get; set; } = 1000;

		public int particleCount
		{
			get
			{
				Simulate();
				return _particles.Count;
			}
		}

		public void Play()
		{
		}

		public void Stop()
		{
		}

		/// <summary>
		/// Unity emits from the shape module, a cone by default, while this stub sends every
		/// particle from the transform's position in a random direction on the unit sphere at
		/// startSpeed.
		/// </summary>
		public void Emit(int count)
		{
			Vector3 position = transform != null ? transform.position : Vector3.zero;
			for (int i = 0; i < count; i++)
				Emit(position, Random.onUnitSphere * startSpeed, startSize, startLifetime, startColor);
		}

		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color)
		{
			Simulate();
			Particle p = new Particle();
			p.position = position;
			p.velocity = velocity;
			p.size = size;
			p.startLifetime = lifetime;
			p.lifetime = lifetime;
			p.color = color;
			Add(p);
		}

		public void Emit(Particle particle)
		{
			Simulate();
			Add(particle);
		}

		public int GetParticles(Particle[] particles)
		{
			Simulate();
			int count = Math.Min(particles.Length, _particles.Count);
			_particles.CopyTo(0, particles, 0, count);
			return count;
		}

		private void Add(Particle p)
		{
			if (_particles.Count < maxParticles && p.lifetime > 0f)
				_particles.Add(p);
		}

		// Ages the particles up to the current time.
		private void Simulate()
		{
			float now = Time.time;
			if (float.IsNaN(_simulatedTime))
			{
				_simulatedTime = now;
				return;
			}
			float dt = now - _simulatedTime;
			_simulatedTime = now;
			if (dt <= 0f)
				return;
			for (int i = _particles.Count - 1; i >= 0; i--)
			{
				Particle p = _particles[i];
				p.lifetime -= dt;
				if (p.lifetime <= 0f)
				{
					_particles.RemoveAt(i);
					continue;
				}
				p.position += p.velocity * dt;
				p.rotation += p.angularVelocity * dt;
				_particles[i] = p;
			}
		}
	}
}
