// Stand-in for the engine: legacy particles. Emitters keep a list of live particles that age and die;
// nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Particle
	{
		public Vector3 position;
		public Vector3 velocity;
		public float energy;
		public float startEnergy;
		public float size;
		public Color color;
	}

	public class ParticleEmitter : Component
	{
		public bool enabled = true;
		public bool emit = true;
		public float minSize = 0.1f;
		public float maxSize = 0.1f;
		public float minEnergy = 3f;
		public float maxEnergy = 3f;
		public float minEmission = 50f;
		public float maxEmission = 50f;
		public Vector3 worldVelocity;
		public bool useWorldSpace = true;
		List<Particle> live = new List<Particle>();
		float toEmit;
		/// <summary>Set once a particle has been emitted (for ParticleAnimator.autodestruct).</summary>
		internal bool hasEmitted;

		/// <summary>The emitters' own random numbers: as in the engine, particles draw nothing from UnityEngine.Random.</summary>
		static readonly System.Random rng = new System.Random(1);
		static float Range(float min, float max) { return min + (max - min) * (float)rng.NextDouble(); }

		public int particleCount { get { return live.Count; } }

		public Particle[] particles
		{
			get { return live.ToArray(); }
			set { live = new List<Particle>(value); }
		}

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Particle p = new Particle();
				p.position = useWorldSpace ? transform.position : Vector3.zero;
				p.velocity = worldVelocity;
				p.energy = p.startEnergy = Range(minEnergy, maxEnergy);
				p.size = Range(minSize, maxSize);
				p.color = Color.white;
				live.Add(p);
				hasEmitted = true;
			}
		}

		/// <summary>Ages the particles, drops the dead, and emits at the emission rate while emit is on.</summary>
		internal override void EngineFrame(float dt)
		{
			if (!enabled)
				return;
			for (int i = live.Count - 1; i >= 0; i--)
			{
				Particle p = live[i];
				p.energy -= dt;
				p.position += p.velocity * dt;
				if (p.energy <= 0f)
					live.RemoveAt(i);
				else
					live[i] = p;
			}
			if (emit)
			{
				toEmit += Range(minEmission, maxEmission) * dt;
				int n = (int)toEmit;
				toEmit -= n;
				Emit(n);
			}
		}
	}

	public class ParticleAnimator : Component
	{
		/// <summary>When set, the object is destroyed once its emitter has emitted and has no particles left.</summary>
		public bool autodestruct;

		internal override void EngineFrame(float dt)
		{
			ParticleEmitter e = GetComponent<ParticleEmitter>();
			if (autodestruct && e != null && e.hasEmitted && e.particleCount == 0)
				Destroy(gameObject);
		}
	}

	public class ParticleRenderer : Renderer
	{
	}
}
