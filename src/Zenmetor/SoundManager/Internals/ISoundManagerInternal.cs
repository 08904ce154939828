namespace Zenmetor.SoundManager.Internals
{
	/// <summary>
	/// What sound configurations need from the sound manager: the loader and the pools.
	/// </summary>
	public interface ISoundManagerInternal
	{
		IResourceLoader resourceLoader { get; }

		/// <summary>
		/// Throws for a pool id the configuration does not list.
		/// </summary>
		IAudioSourcePool GetSharedAudioSourcePool(string id);

		IAudioSourcePoolConfigurable GetUniqueAudioSourcePool(int size, bool allowInterruption, string displayedName);

		/// <summary>
		/// The last effect or instance of the configuration has been disposed.
		/// </summary>
		void OnAllConfigurationInstancesDisposed(ISoundEffectConfiguration config);
	}

	/// <summary>
	/// The asset behind one sound id: it makes the sound's effects.
	/// </summary>
	public interface ISoundEffectConfiguration
	{
		ISoundEffect GetEffect(ISoundManagerInternal soundManager);

		/// <summary>
		/// Releases the sources and clips once nothing uses the configuration.
		/// </summary>
		void FreeUnusedResources();
	}

	/// <summary>
	/// The sound manager's settings: where each sound id's asset is, the shared pools and ducking.
	/// </summary>
	public interface ISoundManagerConfiguration
	{
		/// <summary>
		/// Null for an id the configuration does not list.
		/// </summary>
		string GetConfigurationAssetPath(string id);

		GlobalDuckingSettings GetGlobalDuckingSettings();

		string[] GetSharedPoolsList();

		int GetSharedPoolSize(string poolId);
	}
}
