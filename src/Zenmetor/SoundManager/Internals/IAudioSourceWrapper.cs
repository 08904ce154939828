using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	/// <summary>
	/// Whatever holds a pooled source: an effect or an effect instance. Its type and ducking type
	/// decide the source's volume.
	/// </summary>
	public interface IAudioSourceOwner
	{
		AudioType type { get; }

		DuckingType duckingType { get; }

		/// <summary>
		/// The pool has given the owner's source to another owner.
		/// </summary>
		void OnAudioSourceRevoked();
	}

	/// <summary>
	/// One pooled audio source: the engine source's settings, its filters, and play, pause and stop
	/// with fades. It stays in use by its owner from the moment the pool hands it out until it stops.
	/// </summary>
	public interface IAudioSourceWrapper
	{
		IAudioSourceOwner owner { get; }

		Vector3 position { get; set; }

		AudioClip clip { get; set; }

		bool loop { get; set; }

		float pitch { get; set; }

		/// <summary>
		/// The sound's own volume, before the global volume, fades and ducking.
		/// </summary>
		float volume { get; set; }

		bool bypassEffects { get; set; }

		float dopplerLevel { get; set; }

		AudioRolloffMode rolloffMode { get; set; }

		float minDistance { get; set; }

		float maxDistance { get; set; }

		float panLevel { get; set; }

		float spread { get; set; }

		/// <summary>
		/// Playing and not paused.
		/// </summary>
		bool isPlaying { get; }

		void Play(float fadeInTime);

		void Stop(float fadeOutTime);

		void InvokeDucking();

		void AttachFilter(ISoundFilter filter);

		void ClearFilters();
	}

	/// <summary>
	/// Hands out sources; null when every source is busy and none may be interrupted.
	/// </summary>
	public interface IAudioSourcePool
	{
		IAudioSourceWrapper GetNextAudioSource(IAudioSourceOwner owner);
	}

	/// <summary>
	/// A pool that belongs to one sound, whose sources it can configure up front. Disposing marks
	/// it for destruction.
	/// </summary>
	public interface IAudioSourcePoolConfigurable : IAudioSourcePool, IEnumerable<IAudioSourceWrapper>, System.IDisposable
	{
	}

	/// <summary>
	/// A fixed set of sources with one owner.
	/// </summary>
	public interface IAudioSourceList : IEnumerable<IAudioSourceWrapper>
	{
	}

	/// <summary>
	/// Gives an effect its sources, from a shared or a unique pool.
	/// </summary>
	public interface IAudioSourceProvider : System.IDisposable
	{
		IAudioSourceWrapper GetSource(IAudioSourceOwner owner);
	}
}
