using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	/// <summary>
	/// A fixed number of sources under one object that survives level loads. A free source is
	/// handed out first; when all are in use, an interruptible pool takes the one handed out longest
	/// ago from its owner, and any other pool has none to give.
	/// </summary>
	public class AudioSourcePool : IAudioSourcePool, IAudioSourcePoolConfigurable, IAudioSourceList
	{
		private List<AudioSourceWrapper> _sources = new List<AudioSourceWrapper>();
		private LinkedList<AudioSourceWrapper> _handOutOrder = new LinkedList<AudioSourceWrapper>();
		private bool _allowInterruption;
		private GameObject _root;

		public AudioSourcePool(int size, string sourceName, SoundManagerImplementation soundManager)
			: this(size, sourceName, soundManager, true)
		{
		}

		public AudioSourcePool(int size, string sourceName, SoundManagerImplementation soundManager, bool allowInterruption)
		{
			_allowInterruption = allowInterruption;
			_root = new GameObject(sourceName);
			GameObject.DontDestroyOnLoad(_root);
			for (int i = 0; i < size; ++i)
			{
				AudioSourceWrapper source = new AudioSourceWrapper(soundManager, _root.transform, sourceName + "_" + i);
				_sources.Add(source);
				_handOutOrder.AddLast(source);
			}
		}

		/// <summary>
		/// Set by Dispose: the sound manager destroys the pool when it next frees resources.
		/// </summary>
		public bool toDispose { get; private set; }

		public IAudioSourceWrapper GetNextAudioSource(IAudioSourceOwner owner)
		{
			AudioSourceWrapper source = null;
			foreach (AudioSourceWrapper candidate in _handOutOrder)
			{
				if (!candidate.isUsed)
				{
					source = candidate;
					break;
				}
			}
			if (source == null && _allowInterruption && _handOutOrder.Count > 0)
			{
				source = _handOutOrder.First.Value;
			}
			if (source == null)
			{
				return null;
			}

			_handOutOrder.Remove(source);
			_handOutOrder.AddLast(source);
			source.Take(owner);
			return source;
		}

		public void Dispose()
		{
			toDispose = true;
		}

		public void Destroy()
		{
			foreach (AudioSourceWrapper source in _sources)
			{
				source.Destroy();
			}
			_sources.Clear();
			_handOutOrder.Clear();
			GameObject.DestroyImmediate(_root);
		}

		public IEnumerator<IAudioSourceWrapper> GetEnumerator()
		{
			foreach (AudioSourceWrapper source in _sources)
			{
				yield return source;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
