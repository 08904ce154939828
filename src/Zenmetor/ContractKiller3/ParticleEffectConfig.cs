/*
 * Describes particle sub-effects as a ScriptableObject and emits single particles for them through
 * shared emitters. Use binds each SubEffect to the emitter that the ParticleEffectManager
 * singleton holds for its prefab. Emit then fills that emitter's particle template from the
 * sub-effect's min and range settings and asks it to emit. One random number per emission drives
 * offset, speed, rotation, size and lifetime together, so these values scale in step.
 */
using UnityEngine;
using Zenmetor.GameplayUtils;

namespace Zenmetor.ContractKiller3
{
	public class ParticleEffectConfig : ScriptableObject
	{
		[System.Serializable]
		public class SubEffect
		{
			[SerializeField]
			private GameObject _effectPrefab;
			private ParticleEmitter _effect;
			[SerializeField]
			private float _emissionRate;
			[SerializeField]
			private float _startRotationMin;
			[SerializeField]
			private float _startRotationRange;
			[SerializeField]
			private float _speedMin;
			[SerializeField]
			private float _speedRange;
			[SerializeField]
			private float _sizeMin;
			[SerializeField]
			private float _sizeRange;
			[SerializeField]
			private float _lifetimeMin;
			[SerializeField]
			private float _lifetimeRange;
			[SerializeField]
			private float _offsetMin;
			[SerializeField]
			private float _offsetRange;
			[SerializeField]
			private float _dispersion;
			[SerializeField]
			private Color32 _color = new Color32(255, 255, 255, 255);

			[SerializeField]
			private Vector3[] _qualityEmissionSizeLifetimeFactors;

			public ParticleEmitter effect { get { return _effect; } }
			public float startRotationMin { get { return _startRotationMin; } }
			public float startRotationRange { get { return _startRotationRange; } }
			public float speedMin { get { return _speedMin; } }
			public float speedRange { get { return _speedRange; } }
			public float offsetMin { get { return _offsetMin; } }
			public float offsetRange { get { return _offsetRange; } }
			public Color32 color { get { return _color; } }
			public float dispersion { get { return _dispersion; } }

			public float emissionRate { get { return _emissionRate; } }
            public float sizeMin { get { return _sizeMin; } }
            public float sizeRange { get { return _sizeRange; } }
            public float lifetimeMin { get { return _lifetimeMin; } }
            public float lifetimeRange { get { return _lifetimeRange; } }
			/// <summary>
			/// Returns false if an emitter is already bound and keeps it, so the first lookup stays
			/// in place.
			/// </summary>
			public bool Init(ParticleEffectManager effectManager)
			{
				if (_effect != null)
					return false;
				_effect = effectManager.GetParticleEmitter(_effectPrefab);
				return true;
			}
		}

		public SubEffect[] subEffects;

		public void Use()
		{
			var manager = ParticleEffectManager.instance;

			// Stops at the first sub-effect reported as already bound, so later sub-effects in the
			// array are not visited in that call.
			for (int i = 0, l = subEffects.Length; i != l; ++i)
				if (!subEffects[i].Init(manager))
					return;
		}

		public void Emit(SubEffect subEffect, Vector3 pos, Vector3 direction)
		{
			// The raw value also becomes the particle's randomSeed, and rnd01 is derived from it
			// through Rand.GetFloatValue.
			var rndRnd = Rand.instance.uintValue;
			var rnd01 = Rand.GetFloatValue(rndRnd);

			var rndDirection = GetRandomDirection(direction, subEffect.dispersion);
			var e = subEffect.effect;

			// Example: offsetMin 0.1, offsetRange 0.4 and rnd01 0.5 place the particle 0.3 units
			// along the jittered direction.
			e.particle.position = pos + rndDirection * (subEffect.offsetMin + subEffect.offsetRange * rnd01);
			e.particle.velocity = rndDirection * (subEffect.speedMin + subEffect.speedRange * rnd01);
			e.particle.rotation = subEffect.startRotationMin + subEffect.startRotationRange * rnd01;
			e.particle.size = subEffect.sizeMin + subEffect.sizeRange * rnd01;
			e.particle.color = subEffect.color;
			e.particle.randomSeed = rndRnd;
			// Lifetime and startLifetime are set to the same value, so the particle begins at full
			// life.
			e.particle.lifetime = e.particle.startLifetime = subEffect.lifetimeMin + subEffect.lifetimeRange * rnd01;

			e.Emit();
		}

		/// <summary>
		/// Adds a random vector to the axis and normalizes it. Each component of that vector lies
		/// between -dispersion/2 and dispersion/2, since Random.value is Unity's uniform value from
		/// 0 to 1. For example, dispersion 0.2 moves each component by up to 0.1.
		/// </summary>
		private Vector3 GetRandomDirection(Vector3 axis, float dispersion)
		{
			float halfDispersion = dispersion * 0.5f;
			Vector3 randomDirection = new Vector3(Random.value * dispersion - halfDispersion,
				Random.value * dispersion - halfDispersion, Random.value * dispersion - halfDispersion);
			return (axis + randomDirection).normalized;
		}
	}
}
