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
			public float startSize
			{
				get { return size; }
				set { size = value; }
			}
			// Remaining lifetime.
			public float lifetime { get; set; }
			public float remainingLifetime
			{
				get { return lifetime; }
				set { lifetime = value; }
			}
			public float startLifetime { get; set; }
			public Color32 color { get; set; }
		}

		private List<Particle> _particles = new List<Particle>();
		private float _simulatedTime = float.NaN;
		private bool _playing;
		private bool _paused;

		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float startRotation { get; set; }
		public Color startColor { get; set; } = Color.white;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float duration { get; set; } = 5f;
		public int maxParticles { get; set; } = 1000;
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;

		public bool isPlaying
		{
			get { return _playing && !_paused; }
		}

		public bool isPaused
		{
			get { return _paused; }
		}

		public bool isStopped
		{
			get { return !_playing && particleCount == 0; }
		}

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
			Play(true);
		}

		public void Play(bool withChildren)
		{
			_playing = true;
			_paused = false;
			if (withChildren)
				foreach (ParticleSystem child in ChildSystems())
					child.Play(false);
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			_playing = false;
			_paused = false;
			if (withChildren)
				foreach (ParticleSystem child in ChildSystems())
					child.Stop(false);
		}

		public void Pause()
		{
			Simulate();
			_paused = true;
		}

		public void Clear()
		{
			_particles.Clear();
		}

		public void Emit(int count)
		{
			Simulate();
			Vector3 position = transform != null ? transform.position : Vector3.zero;
			for (int i = 0; i < count; i++)
			{
				Particle p = new Particle();
				p.position = position;
				p.velocity = Random.onUnitSphere * startSpeed;
				p.size = startSize;
				p.rotation = startRotation;
				p.startLifetime = startLifetime;
				p.lifetime = startLifetime;
				p.color = startColor;
				Add(p);
			}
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

		public void SetParticles(Particle[] particles, int size)
		{
			Simulate();
			_particles.Clear();
			for (int i = 0; i < size && i < particles.Length; i++)
				if (particles[i].lifetime > 0f)
					_particles.Add(particles[i]);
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
			if (float.IsNaN(_simulatedTime) || _paused)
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

		private IEnumerable<ParticleSystem> ChildSystems()
		{
			if (gameObject == null)
				yield break;
			foreach (ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>(true))
				if (ps != this)
					yield return ps;
		}
	}
}
