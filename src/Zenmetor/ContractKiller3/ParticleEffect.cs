/*
 * Emits particles at a steady rate for each sub-effect of a config chosen by graphics quality.
 * Awake picks the config if none is assigned, calls Use to bind emitters, and sizes one fractional
 * counter per sub-effect. Update adds rate times frame time to each counter, emits one particle
 * per whole unit and carries the remainder forward. Position and forward direction are cached and
 * refreshed only when the transform reports a change.
 */
using UnityEngine;
using Math = System.Math;
using Random = System.Random;

namespace Zenmetor.ContractKiller3
{
	[AddComponentMenu("CK3/Effects/Particle Effect")]
	public class ParticleEffect : MonoBehaviour
	{
		public ParticleEffectConfig particleEffectConfig;
		public ParticleEffectConfig particleEffectConfigHiQuality;
		public ParticleEffectConfig particleEffectConfigLowQuality;
		public GraphicsQuality.Quality hiQualityThreshold;

		private Vector3 _position;
		private Vector3 _direction;
		private float[] _emissionCounters;

		public new Transform transform { get; private set; }

		void Awake()
		{
			if (particleEffectConfig == null)
			{
				// When IsBetterThanCurrent returns true for the threshold, the low-quality config
				// is used, otherwise the high-quality one.
				if ( Env.qualitySettings.Quality.IsBetterThanCurrent(hiQualityThreshold) )
					particleEffectConfig = particleEffectConfigLowQuality;
				else
					particleEffectConfig = particleEffectConfigHiQuality;
			}

			transform = base.transform;
			particleEffectConfig.Use();
			_emissionCounters = new float[particleEffectConfig.subEffects.Length];
		}

		void Start()
		{
			_position = transform.position;
			_direction = transform.forward;
			transform.hasChanged = false;
		}

		void Update()
		{
			if (transform.hasChanged)
			{
				_position = transform.position;
				_direction = transform.forward;
				transform.hasChanged = false;
			}

			float elapsed = Time.deltaTime;
			var effects = particleEffectConfig.subEffects;

			for (int i = 0, l = _emissionCounters.Length; i != l; ++i)
			{
				var emission = effects[i];
				// Example: rate 25, a 0.1 s frame and a leftover of 0.3 give t = 2.8, so two
				// particles are emitted and 0.8 is kept for the next frame.
				var t = _emissionCounters[i] + emission.emissionRate * elapsed;

				for (; 1.0f <= t; --t)
					particleEffectConfig.Emit(emission, _position, _direction);

				_emissionCounters[i] = t;
			}
		}
	}
}
