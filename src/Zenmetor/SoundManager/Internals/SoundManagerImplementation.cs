/*
 * Runs the sound system: it caches effect configurations by id and loads them lazily through the
 * resource loader. It owns the shared pools, built from the configuration at construction, and the
 * unique pools handed out later. Pool sources report play, pause and stop through the On*
 * callbacks, which keep the active and paused sets. When a global volume or the ducking ratio
 * changes, a dirty flag makes the next pump Update reapply volumes to active sources. A disposer
 * object is made at construction and again after each level load. Shutdown unhooks from the pump,
 * then destroys the disposer, every pool and the pump.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	public class SoundManagerImplementation: ISoundManagerInternal, ISoundManager
	{
		private AudioListener _listener;
		private ISoundManagerConfiguration _config;
		private Dictionary<string, ISoundEffectConfiguration> _providers;
		private bool _isDirty = false;
		/// <summary>
		/// Global volume per AudioType, indexed by the enum's integer value; both entries start at
		/// 1.
		/// </summary>
		private float[] _volumes = new float[] { 1f, 1f };
		private Dictionary<string, AudioSourcePool> _sharedPools = new Dictionary<string, AudioSourcePool>();
		private List<AudioSourcePool> _uniquePools = new List<AudioSourcePool>();
		private HashSet<AudioSourceWrapper> _activeSources = new HashSet<AudioSourceWrapper>();
		private HashSet<AudioSourceWrapper> _pausedSources = new HashSet<AudioSourceWrapper>();
		public bool isSuspended = false;
		private IResourceLoader _resourceLoader;
		private IDuckingVolumeEffect _ducking;
		private List<AudioSourceWrapper> _toDeleteList = new List<AudioSourceWrapper>();
		private GameObject _poolDisposer;

		public SoundManagerImplementation (ISoundManagerConfiguration config, IResourceLoader resourceLoader) 
		{
			this._config = config;
			this._providers = new Dictionary<string, ISoundEffectConfiguration>();
			this._ducking = new DuckingVolumeEffectImplementation(_config.GetGlobalDuckingSettings());
			// A change of the ducking ratio only marks the manager dirty; volumes are reapplied on
			// the next Update.
			this._ducking.OnVolumeEffectRatioChanged += this.SetDirty;
			this._resourceLoader = resourceLoader;

			string[] sharedPools = config.GetSharedPoolsList();
			foreach (string pool in sharedPools)
			{
				this.AddSharedPool(pool, config.GetSharedPoolSize(pool));
			}

			UpdatePump.Instance.updateEvent.AddHandler (this.Update);
			UpdatePump.Instance.levelLoadedEvent.AddHandler (this.LevelLoaded);
			CreateDisposer();
		}

		public void SetDirty() {
			this._isDirty = true;
		}

		#region ISoundManager Members

		public ISoundEffect GetEffect(string id) {
			ISoundEffectConfiguration config = null;
			ISoundEffect effect = null;
			// A cached configuration is reused only if it is a SampleEffectConfiguration; any
			// other kind is evicted and reloaded below from its configured asset path.
			if (this._providers.TryGetValue(id, out config)) {
				SampleEffectConfiguration soundEffect = config as SampleEffectConfiguration;
				if (soundEffect != null)
				{
					effect = config.GetEffect(this);
				}
				else
				{
					this._providers.Remove(id);
				}
			}
			// Reached on a cache miss or eviction. An id with no configured path, or whose asset
			// fails to load, returns null and is not cached.
			if (effect == null) {
				string configPath = this._config.GetConfigurationAssetPath (id);
				if (configPath != null) {
					config = (ISoundEffectConfiguration)this.resourceLoader.Load(configPath);
					if (config != null) {
						this._providers.Add(id, config);
						effect = config.GetEffect(this);
					}
				}
			}
			return effect;
		}

		public ISoundEffectInstance GetEffectInstance (string id) {
			ISoundEffectInstance effectInstance = null;
			ISoundEffect effect = GetEffect(id);
			try {
				if (effect != null) {
					effectInstance = effect.SpawnInstance();
				}
			} finally {
				// The effect is disposed in finally, even if spawning throws; only the spawned
				// instance reaches the caller.
				if (effect != null) {
					effect.Dispose();
				}
			}
			return effectInstance;
		}

		public void SetupListener(string cfg, AudioListener listener)
		{
			this._listener = listener;
			this._listener.enabled = true;
		}
		public float GetGlobalVolume(AudioType type) {
			return this._volumes [(int)type];
		}
		public void SetGlobalVolume(AudioType type, float newValue) {
			// Setting the same value does not mark dirty, so it triggers no reconfiguration pass.
			if (this._volumes[(int)type] != newValue) {
				this._volumes [(int)type] = newValue;
				this.SetDirty();
			}
		}
		public float GetDuckingVolumeEffectRatio(DuckingType duckingType) {
			// Only the Music ducking type is attenuated; any other type gets 1, full volume.
			return duckingType == DuckingType.Music ? _ducking.volumeEffectRatio : 1f;
		}
		public float VolumeMusic {
			get {
				return GetGlobalVolume(AudioType.Music);
			}
			set {
				SetGlobalVolume(AudioType.Music, value);
			}
		}
		public float VolumeSounds {
			get {
				return GetGlobalVolume(AudioType.Sounds);
			}
			set {
				SetGlobalVolume(AudioType.Sounds, value);
			}
		}

		public void PauseSoundSystem(float fadeOutTime) {
			PauseSoundSystemImplementation(fadeOutTime, null);
		}

		public void PauseSoundSystem(float fadeOutTime, AudioType audioType) {
			PauseSoundSystemImplementation(fadeOutTime, audioType);
		}

		private void PauseSoundSystemImplementation(float fadeOutTime, AudioType? audioType) {
			// Iterates a copy, so the source sets can change while sources are paused without
			// breaking the loop.
			List<AudioSourceWrapper> toPausePool = new List<AudioSourceWrapper>(GetActiveSources());

			//pause all sound
			if (!audioType.HasValue)
			{
				foreach(AudioSourceWrapper source in toPausePool) {
					source.Pause(fadeOutTime);
				}
			}
			//pause a specific audio type (music/sounds)
			else
			{
				foreach(AudioSourceWrapper source in toPausePool) {
					if (source.owner.type == audioType && audioType.HasValue)
					{
						source.Pause(fadeOutTime);
					}
				}
			}
		}

		public void ResumeSoundSystem(float fadeInTime) {
			ResumeSoundSystemImplementation (fadeInTime, null);
		}

		public void ResumeSoundSystem(float fadeInTime, AudioType audioType) {
			ResumeSoundSystemImplementation (fadeInTime, audioType);
		}

		private void ResumeSoundSystemImplementation(float fadeInTime, AudioType? audioType) {
			// Copied for the same reason as in pausing; only sources reported through OnPause are
			// resumed.
			List<AudioSourceWrapper> pausedSources = new List<AudioSourceWrapper>(this._pausedSources);

			//resume all sound
			if (!audioType.HasValue)
			{
				foreach(AudioSourceWrapper source in pausedSources) {
					source.Play(fadeInTime);
				}
			}
			//resume a specific audio type (music/sounds)
			else
			{
				foreach(AudioSourceWrapper source in pausedSources) {
					if (source.owner.type == audioType && audioType.HasValue)
					{
						source.Play(fadeInTime);
					}
				}
			}
		}
		#endregion

		#region ISoundManagerInternal Members

		public IResourceLoader resourceLoader {
			get {
				return _resourceLoader;
			}
		}

		private AudioSourcePool CreateAudioPool(int size, string sourceName, bool allowInterruption) {
			return new AudioSourcePool(size, sourceName, this, allowInterruption);
		}

		private AudioSourcePool CreateAudioPool(int size, string sourceName) {
			return new AudioSourcePool(size, sourceName, this);
		}

		private void AddSharedPool(string id, int size) {
			var pool = this.CreateAudioPool(size, "_" + id);
			this._sharedPools[id] = pool;
		}

		public IAudioSourcePool GetSharedAudioSourcePool(string id) {
			IAudioSourcePool pool;
			try {
				pool = this._sharedPools[id];
			}
			catch
			{
				// Turns the dictionary's missing-key exception into one that names the pool id.
				throw new Exception(string.Format ("Shared Pool {0} does not exist", id));
			}
			
			return pool;
		}

		public IAudioSourcePoolConfigurable GetUniqueAudioSourcePool(int size, bool allowInterruption, string displayedName) {
			var pool = this.CreateAudioPool(size, displayedName, allowInterruption);
			this._uniquePools.Add(pool);
			return pool;
		}
		public IAudioSourceList GetAudioSourceList(int size, IAudioSourceOwner owner, string displayedName) {
			var pool = this.CreateAudioPool (size, displayedName);
			// Every source of the new pool gets the given owner, whose type is what the filter in
			// pausing and resuming reads.
			foreach (AudioSourceWrapper source in pool) {
				source.owner = owner;
			}
			this._uniquePools.Add(pool);
			return pool;
		}

		

		public void OnInvokeDucking(AudioSourceWrapper source) {
			this._ducking.AddSender(source);
		}
		public void OnPlay(AudioSourceWrapper source) {
			this._pausedSources.Remove (source);
			this._activeSources.Add (source);
		}
		public void OnStop(AudioSourceWrapper source) {
			this._activeSources.Remove (source);
			this._pausedSources.Remove (source);
		}

		/// <summary>
		/// The source stays in the active set while paused, so it is still reconfigured; only
		/// OnStop removes it from both sets.
		/// </summary>
		public void OnPause(AudioSourceWrapper source) {
			this._pausedSources.Add (source);
		}

		public void ReconfigureAudioSource(AudioSourceWrapper source) {
			source.UpdateSourceVolume();
		}

		public void ReconfigureActiveSources() {
			// Runs once per dirty period: setting VolumeMusic and VolumeSounds in the same frame
			// causes one pass on the next Update.
			if (this._isDirty) {
				IEnumerable<AudioSourceWrapper> sources = this.GetActiveSources();
				foreach (AudioSourceWrapper source in sources) {
					this.ReconfigureAudioSource(source);
				}
				this._isDirty = false;
			}
		}

		private IEnumerable<AudioSourceWrapper> GetActiveSources() {
			try
			{
				foreach (AudioSourceWrapper source in _activeSources)
				{
					yield return source;
				}
			}
			finally
			{
				// This finally block runs when enumeration ends or the enumerator is disposed.
				// Sources listed in _toDeleteList therefore leave _activeSources only after the
				// loop over that set is over, so the set is not changed during enumeration.
				foreach (AudioSourceWrapper source in _toDeleteList)
				{
					this._activeSources.Remove(source);
				}
				_toDeleteList.Clear();
			}
		}
		#endregion

		public void Update() {
			this.ReconfigureActiveSources();
		}

		private void CreateDisposer()
		{
			// Unity's null check is also true for a destroyed object. Since the disposer is not
			// marked DontDestroyOnLoad, a scene load destroys it and LevelLoaded makes a new one.
			if (_poolDisposer == null)
			{
				_poolDisposer = new GameObject("ZZZ_AudioPoolDisposer");
				_poolDisposer.AddComponent<AudioPoolDisposer>().SetSoundManager(this);
			}
		}

		public void LevelLoaded() 
		{
			CreateDisposer();
		}

		public void OnDestroy()
		{
			foreach (ISoundEffectConfiguration config in _providers.Values)
			{
				config.FreeUnusedResources();
			}
			DestroyPools();
		}

		public void OnAllConfigurationInstancesDisposed(ISoundEffectConfiguration config)
		{
			// Resources are freed and pools destroyed here only when no disposer object exists.
			if (_poolDisposer == null) {
				config.FreeUnusedResources();
				DestroyPools();
			}
		}

		private void DestroyPools()
		{
			// Destroyed pools are collected first because removing from _uniquePools inside its
			// foreach would throw. Shared pools, and pools without toDispose, are left alone.
			List<AudioSourcePool> destroyed = new List<AudioSourcePool>();
			foreach(AudioSourcePool pool in _uniquePools)
			{
				if (pool.toDispose)
				{
					pool.Destroy();
					destroyed.Add(pool);
				}
			}
			foreach(AudioSourcePool pool in destroyed)
			{
				_uniquePools.Remove(pool);
			}
		}

		public void Shutdown() {
			// Unhooked first so that no Update or LevelLoaded runs on a half torn-down manager.
			// UpdatePump.Destroy comes last, and the next pump access builds a new pump.
			UpdatePump.Instance.updateEvent.RemoveHandler (this.Update);
			UpdatePump.Instance.levelLoadedEvent.RemoveHandler (this.LevelLoaded);
			GameObject.DestroyImmediate(_poolDisposer);

			foreach (KeyValuePair<string, AudioSourcePool> pool in this._sharedPools) {
				pool.Value.Destroy();
			}
			foreach (AudioSourcePool pool in this._uniquePools) {
				pool.Destroy ();
			}
			UpdatePump.Destroy();
		}
	}
}
