// Part of the engine stand-in (UnityEngine): particle systems keep their settings and play state; no particle is simulated.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool _playing;

		public ParticleSystem()
		{
			enableEmission = true;
			playbackSpeed = 1f;
			startColor = Color.white;
			startLifetime = 5f;
			startSize = 1f;
			startSpeed = 5f;
			emissionRate = 10f;
			loop = true;
			duration = 5f;
			maxParticles = 1000;
			playOnAwake = true;
		}

		public bool enableEmission { get; set; }
		public float playbackSpeed { get; set; }
		public Color startColor { get; set; }
		public float startLifetime { get; set; }
		public float startSize { get; set; }
		public float startSpeed { get; set; }
		public float startRotation { get; set; }
		public float startDelay { get; set; }
		public float emissionRate { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; }
		public float duration { get; set; }
		public float time { get; set; }
		public int maxParticles { get; set; }
		public float gravityModifier { get; set; }
		public ParticleSystemSimulationSpace simulationSpace { get; set; }
		public uint randomSeed { get; set; }

		public int particleCount { get { return 0; } }
		public bool isPlaying { get { return _playing; } }
		public bool isStopped { get { return !_playing; } }
		/// <summary>
		/// particleCount is always 0 here. Pause only clears the play state, so isPaused stays
		/// false, where Unity would report true.
		/// </summary>
		public bool isPaused { get { return false; } }

		/// <summary>
		/// Unity's parameterless Play, Stop and Pause also act on child systems; here they change
		/// only this one, and only the bool overloads reach children.
		/// </summary>
		public void Play() { _playing = true; }
		public void Play(bool withChildren) { SetPlaying(true, withChildren); }
		public void Stop() { _playing = false; }
		public void Stop(bool withChildren) { SetPlaying(false, withChildren); }
		public void Pause() { _playing = false; }
		public void Pause(bool withChildren) { SetPlaying(false, withChildren); }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Simulate(float t) { }
		public void Emit(int count) { }
		public void Emit(Particle particle) { }
		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color) { }

		/// <summary>
		/// Reports the play state alone, while Unity also answers true while particles remain after
		/// a stop.
		/// </summary>
		public bool IsAlive()
		{
			return _playing;
		}

		public bool IsAlive(bool withChildren)
		{
			return _playing;
		}

		public int GetParticles(Particle[] particles)
		{
			return 0;
		}

		public void SetParticles(Particle[] particles, int size)
		{
		}

		void SetPlaying(bool playing, bool withChildren)
		{
			_playing = playing;
			if (!withChildren) return;
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
				ps._playing = playing;
		}

		public struct Particle
		{
			Vector3 m_Position;
			Vector3 m_Velocity;
			Vector3 m_AxisOfRotation;
			float m_Rotation;
			float m_AngularVelocity;
			float m_Size;
			Color32 m_Color;
			uint m_RandomSeed;
			float m_Lifetime;
			float m_StartLifetime;

			public Vector3 position { get { return m_Position; } set { m_Position = value; } }
			public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
			public Vector3 axisOfRotation { get { return m_AxisOfRotation; } set { m_AxisOfRotation = value; } }
			public float rotation { get { return m_Rotation; } set { m_Rotation = value; } }
			public float angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
			public float size { get { return m_Size; } set { m_Size = value; } }
			public Color32 color { get { return m_Color; } set { m_Color = value; } }
			public uint randomSeed { get { return m_RandomSeed; } set { m_RandomSeed = value; } }
			public float lifetime { get { return m_Lifetime; } set { m_Lifetime = value; } }
			public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; } }
		}
	}

	public enum ParticleSystemSimulationSpace
	{
		Local = 0,
		World = 1
	}
}
