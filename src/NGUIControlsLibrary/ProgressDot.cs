using UnityEngine;

namespace NGUIControlsLibrary
{
	/// <summary>
	/// One dot of a ProgressDotsControl.
	/// </summary>
	public abstract class ProgressDot : MonoBehaviour
	{
		/// <summary>
		/// Marks the dot as the one for the current position, or not.
		/// </summary>
		public abstract void SetCurrent(bool current);
	}

	/// <summary>
	/// A dot whose `current` part (a sprite, a transform...) shows only while the dot stands for
	/// the current position.
	/// </summary>
	public class ProgressDot<T> : ProgressDot where T : Component
	{
		public T current;

		public override void SetCurrent(bool isCurrent)
		{
			if (current != null)
			{
				current.gameObject.SetActive(isCurrent);
			}
		}
	}
}
