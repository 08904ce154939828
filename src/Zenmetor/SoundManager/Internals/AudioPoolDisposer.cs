/*
 * Forwards Unity's destruction of the host object to the sound manager given through
 * SetSoundManager, and does nothing if none was set.
 */
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	public class AudioPoolDisposer : MonoBehaviour
	{
		SoundManagerImplementation _soundManager;

		public void SetSoundManager(SoundManagerImplementation soundManager)
		{
			_soundManager = soundManager;
		}

		public void OnDestroy()
		{
			if (_soundManager != null)
				_soundManager.OnDestroy();
		}
	}
}
