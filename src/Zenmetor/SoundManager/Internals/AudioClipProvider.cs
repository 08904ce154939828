using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	/// <summary>
	/// One clip of a sound, loaded by asset path when the sound is first used.
	/// </summary>
	public interface IAudioClipWrapper
	{
		AudioClip clip { get; }
	}

	[Serializable]
	public class AudioClipWrapper : IAudioClipWrapper
	{
		public string assetPath;

		[NonSerialized]
		AudioClip _clip;

		public AudioClip clip
		{
			get { return _clip; }
		}

		public void Load(IResourceLoader resourceLoader)
		{
			if (_clip == null && !string.IsNullOrEmpty(assetPath))
			{
				_clip = resourceLoader.Load(assetPath, typeof(AudioClip)) as AudioClip;
			}
		}

		public void Release()
		{
			if (_clip != null)
			{
				Resources.UnloadAsset(_clip);
				_clip = null;
			}
		}
	}

	/// <summary>
	/// The clips of a sound: the first one, or a random one on each play when isRandom is set.
	/// </summary>
	[Serializable]
	public class AudioClipProvider
	{
		public bool isRandom;
		public List<AudioClipWrapper> clips = new List<AudioClipWrapper>();

		public void LoadClips(IResourceLoader resourceLoader)
		{
			foreach (AudioClipWrapper wrapper in clips)
			{
				wrapper.Load(resourceLoader);
			}
		}

		/// <summary>
		/// Null when the sound has no clip or its clip did not load; a source without a clip stays
		/// silent.
		/// </summary>
		public AudioClip GetClip()
		{
			if (clips.Count == 0)
			{
				return null;
			}
			int index = isRandom ? UnityEngine.Random.Range(0, clips.Count) : 0;
			return clips[index].clip;
		}

		public void ReleaseResources()
		{
			foreach (AudioClipWrapper wrapper in clips)
			{
				wrapper.Release();
			}
		}
	}
}
