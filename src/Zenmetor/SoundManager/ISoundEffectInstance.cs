using System;
using UnityEngine;

namespace Zenmetor.SoundManager
{
	/// <summary>
	/// One controllable playback of a sound (a loop, a music track): it can be stopped and moved.
	/// </summary>
	public interface ISoundEffectInstance : IDisposable
	{
		void Play();

		void Stop();

		Vector3 position { get; set; }
	}
}
