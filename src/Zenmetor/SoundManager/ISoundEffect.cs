using System;
using UnityEngine;

namespace Zenmetor.SoundManager
{
	/// <summary>
	/// A sound that can be fired many times, each play on a source of its own. Disposing releases the
	/// effect's hold on its configuration; sounds already playing go on.
	/// </summary>
	public interface ISoundEffect : IDisposable
	{
		void Play();

		void Play(Vector3 position);

		ISoundEffectInstance SpawnInstance();
	}
}
