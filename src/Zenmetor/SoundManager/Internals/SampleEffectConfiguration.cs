/*
 * Asset describing one sampled sound and managing the audio sources that play it. GetEffect binds
 * the sound manager on the first call, loads the clips, builds a source provider once, and returns
 * SampleEffect or SampleEffectTimed depending on delayBeforePlay. Sources come from a unique pool
 * set up once, a unique pool whose clip and pitch are rolled again on each fetch, or a shared pool
 * that is fully reconfigured on each fetch. Effects and instances count references; when the count
 * reaches zero the manager is told, and FreeUnusedResources later disposes the provider and
 * releases the clips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	public class SampleEffectConfiguration : ScriptableObject, ISoundEffectConfiguration
	{
		public AudioClipProvider clip;
		[Range(0f, 1f)]
		public float volume = 1f;
		[RandomFloatValue(-3f, 3f)]
		public RandomFloatValue pitch = new RandomFloatValue(1f);
		[HideInInspector]
		public int priority = 128;
		public AudioType type;
		[Range(0f, 1f)]
		public float playProbability = 1f;
		public PoolTypePicker concurrencySettings;
		public Sound3DSettings sound3DSettings;
		public bool ignoreFilters;
		public bool loop;
		public TimingSettings timingSettings;
		public SoundFilterConfigurationContainer filters;
		public DuckingSettings duckingSettings;

		ISoundManagerInternal _soundManager;
		IAudioSourceProvider _sourceProvider;
		/// <summary>
		/// Instances that released their reference wait here until FreeUnusedResources calls their
		/// OnDestroy.
		/// </summary>
		List<SampleEffectInstance> _disposedEffectList = new List<SampleEffectInstance>();
		/// <summary>
		/// Real game time of the last start; OnEnable resets it so the first play always passes the
		/// interval check.
		/// </summary>
		float _lastPlayedTime;
		/// <summary>
		/// The counter is kept out of serialization so it starts at zero on each load.
		/// </summary>
		[NonSerialized]
		int _effectRefCounter;

		AudioClip TheClip { get { return clip.GetClip(); } }

		delegate void ConfigureSource(IAudioSourceWrapper source);

		/// <summary>
		/// Unique pool named after this asset; every pooled source is configured once in the
		/// constructor, so fetches return sources as they are.
		/// </summary>
		class PooledSourceProvider : IAudioSourceProvider
		{
			protected IAudioSourcePoolConfigurable _sourcePool;
			protected SampleEffectConfiguration _configuration;

			public PooledSourceProvider(SampleEffectConfiguration configuration)
			{
				_configuration = configuration;
				// This needs _soundManager to be set already, which GetEffect does before it
				// builds the provider.
				_sourcePool = _configuration._soundManager.GetUniqueAudioSourcePool(_configuration.concurrencySettings.uniquePoolSize, _configuration.concurrencySettings.isInterruptable, _configuration.name);
				foreach (IAudioSourceWrapper audioSource in _sourcePool)
				{
					_configuration.ConfigureAudioSource(audioSource);
				}
			}
			public virtual IAudioSourceWrapper GetSource(IAudioSourceOwner owner)
			{
				IAudioSourceWrapper source = _sourcePool.GetNextAudioSource(owner);
			
				return source;
			}

			public void Dispose()
			{
				_sourcePool.Dispose();
			}
		}

		/// <summary>
		/// Used when the clip or pitch is random: sources keep their one-time setup, but each fetch
		/// rolls a new clip and pitch.
		/// </summary>
		class PooledReconfigurableSourceProvider : PooledSourceProvider
		{
			public PooledReconfigurableSourceProvider(SampleEffectConfiguration configuration) : base(configuration)
			{}

			public override IAudioSourceWrapper GetSource(IAudioSourceOwner owner)
			{
				IAudioSourceWrapper source = _sourcePool.GetNextAudioSource(owner);
				if (source != null)
					_configuration.ReconfigureAudioSource(source);

				return source;
			}
		}


		/// <summary>
		/// Shared sources may have been set up by other configurations, so each fetch strips their
		/// filters and applies this asset's full setup.
		/// </summary>
		class SharedSourceProvider : IAudioSourceProvider
		{
			IAudioSourcePool _sourcePool;
			ConfigureSource _configure;

			public SharedSourceProvider(ISoundManagerInternal soundManager, string poolID, ConfigureSource configure)
			{
				_sourcePool = soundManager.GetSharedAudioSourcePool(poolID);
				_configure = configure;
			}
			public IAudioSourceWrapper GetSource(IAudioSourceOwner owner)
			{
				IAudioSourceWrapper source = _sourcePool.GetNextAudioSource(owner);

				if (source != null)
				{
					source.ClearFilters();
					_configure(source);
				}

				return source;
			}

			/// <summary>
			/// Disposing does nothing to the shared pool; only unique pools are disposed in the
			/// shown code.
			/// </summary>
			public void Dispose()
			{ }
		}

		void CreateProvider()
		{
			if(concurrencySettings.useUniquePool)
			{
				if(!clip.isRandom && !pitch.isRandom) // clip and pitch can be configured at any time with no watch (no filters, no loop setups are possible)
				{
					_sourceProvider = new PooledSourceProvider(this);
				}
				else
				{
					_sourceProvider = new PooledReconfigurableSourceProvider(this);
				}
			}
			else
			{
				_sourceProvider = new SharedSourceProvider(_soundManager, concurrencySettings.sharedPoolID, ConfigureAudioSource);
			}
		}


		public IAudioSourceWrapper GetSource(IAudioSourceOwner owner)
		{
			// Interval and probability checks run before any source is taken, and a refused play
			// returns null.
			if (IsPlayAllowed())
			{
				IAudioSourceWrapper source = _sourceProvider.GetSource(owner);

				return source;
			}

			return null;
		}

		public ISoundEffect GetEffect(ISoundManagerInternal soundManager)
		{
			// Only the first manager passed is kept; later calls keep using it.
			if (_soundManager == null)
				_soundManager = soundManager;

			// Clips are loaded on every call, including after FreeUnusedResources has released
			// them.
			clip.LoadClips(_soundManager.resourceLoader);

			if (_sourceProvider == null)
				CreateProvider();

			ISoundEffect effect;
			// Exactly zero gives the direct SampleEffect; any other delay gives the timed variant.
			if (timingSettings.delayBeforePlay == 0)
				effect = new SampleEffect(this);
			else
				effect = new SampleEffectTimed(this);

			return effect;
		}

		public IEnumerable<IAudioClipWrapper> GetUsedClipWrappers()
		{
			return clip.clips;
		}

		/// <summary>
		/// Full setup: clip, loop, pitch roll, volume, filter bypass and 3D settings, then a new
		/// filter object for each configured filter, so every source owns its own filters.
		/// </summary>
		public void ConfigureAudioSource(IAudioSourceWrapper source)
		{
			source.clip = TheClip;
			source.loop = loop;
			source.pitch = pitch.GetValue();
			source.volume = volume;
			source.bypassEffects = ignoreFilters;
			sound3DSettings.ApplyToAudioSource(source);

			foreach (ISoundFilter filter in filters.CreateFilters())
			{
				source.AttachFilter(filter);
			}
		}

		/// <summary>
		/// Only a random clip and the pitch are rolled again; everything else stays from
		/// ConfigureAudioSource.
		/// </summary>
		public void ReconfigureAudioSource(IAudioSourceWrapper source)
		{
			if(clip.isRandom)
			{
				source.clip = TheClip;
			}

			source.pitch = pitch.GetValue();
		}

		public IAudioSourceProvider GetAudioSourceProvider()
		{
			if (_sourceProvider == null)
				CreateProvider();

			return _sourceProvider;
		}

		public void OnPlay()
		{
			_lastPlayedTime = UpdatePump.Instance.realGameTime;
		}

		/// <summary>
		/// Because of the short circuit, no random number is drawn while the interval still blocks.
		/// </summary>
		public bool IsPlayAllowed()
		{
			return TimePassed() && RandomPlay();
		}

		/// <summary>
		/// With minInterval 0.5 and the last start at 10.0, a request at 10.3 gives 0.3, which is
		/// below 0.5, so it is refused; at 10.5 it passes.
		/// </summary>
		bool TimePassed()
		{
			return UpdatePump.Instance.realGameTime - _lastPlayedTime >= timingSettings.minInterval;
		}

		bool RandomPlay()
		{
			bool canPlay = true;
			// With playProbability 0.25, a draw of 0.6 refuses and a draw of 0.1 allows; at 1 or
			// above, no number is drawn.
			if (playProbability < 1 && UnityEngine.Random.value > playProbability)
			{
				canPlay = false;
			}

			return canPlay;
		}

		void OnEnable()
		{
			// float.MinValue makes the first subtraction huge, so the first play is never held
			// back.
			_lastPlayedTime = float.MinValue;
		}

		public void AddEffectReference()
		{
			++_effectRefCounter;
		}

		public void ReleaseEffectReference(SampleEffectInstance effect = null)
		{
			// If specific sample effect was reffering this configuration instance
			// we remember the fact that it was disposed.
			// The length of remembering is lifetime of effect instance
			if (effect != null)
			{
				_disposedEffectList.Add(effect);
			}
			
			// Every AddEffectReference must be matched by one release; the manager is told only
			// when the count lands on exactly zero.
			--_effectRefCounter;
			if (_effectRefCounter == 0)
			{
				_soundManager.OnAllConfigurationInstancesDisposed(this);
			}
		}

		/// <summary>
		/// Queued instances first get OnDestroy to cancel their scheduled actions. The provider and
		/// clips are freed only when no reference remains, and the next GetEffect builds the
		/// provider again.
		/// </summary>
		public void FreeUnusedResources()
		{
			foreach (var effect in _disposedEffectList)
			{
				effect.OnDestroy();
			}
			_disposedEffectList.Clear();
			
			if (_effectRefCounter == 0)
			{
				if (_sourceProvider != null)
				{
					_sourceProvider.Dispose();
					_sourceProvider = null;
				}

				clip.ReleaseResources();
			}
		}
	}
}
