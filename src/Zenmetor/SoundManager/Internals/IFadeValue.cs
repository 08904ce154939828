using System;

namespace Zenmetor.SoundManager.Internals
{
	public interface IFadeValue
	{
		/// <summary>
		/// Moves the value to targetValue over timeInSecond, reporting every change; a new fade
		/// replaces a running one.
		/// </summary>
		void Fade(float targetValue, float timeInSecond, Action<float> onChangedValue);
	}
}
