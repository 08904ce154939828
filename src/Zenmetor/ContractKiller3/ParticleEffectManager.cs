/*
 * Keeps one scene-wide instance that creates and caches a single ParticleEmitter per prefab. The
 * instance getter builds a GameObject with this component on first access. Awake sets up the cache
 * and registers the instance, and OnDestroy clears both, so a later access builds a new manager.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	[AddComponentMenu("CK3/Effects/Effect Manager")]
	public class ParticleEffectManager : MonoBehaviour
	{
		private Dictionary<GameObject, ParticleEmitter> _particleEmitters;

		public static ParticleEffectManager instance
		{
			get
			{
				if (_instance == null)
					_instance = new GameObject("ParticleEffectManager").AddComponent<ParticleEffectManager>();
				return _instance;
			}
		}

		public ParticleEmitter GetParticleEmitter(GameObject prefab)
		{
			ParticleEmitter e;

			// The prefab is instantiated once; later requests for the same prefab share that
			// emitter.
			if (!_particleEmitters.TryGetValue(prefab, out e))
			{
				e = (Instantiate(prefab) as GameObject).GetComponent<ParticleEmitter>();

				_particleEmitters.Add(prefab, e);
			}

			return e;
		}

		void Awake()
		{
			_particleEmitters = new Dictionary<GameObject, ParticleEmitter>();
			_instance = this;
		}

		void OnDestroy()
		{
			_particleEmitters = null;
			_instance = null;
		}

		private static ParticleEffectManager _instance;
	}
}
