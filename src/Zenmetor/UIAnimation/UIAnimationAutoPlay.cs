using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Plays as one the animations it collects on its object and below it (inactive ones
	/// included) when it wakes, e.g. the show-and-hide of a hint; one added later counts after a
	/// Rescan.
	/// </summary>
	public class UIAnimationAutoPlay : MonoBehaviour
	{
		private UIAnimationList _collectedAnimations;

		private void Awake()
		{
			Rescan();
		}

		public UIAnimationList collectedAnimations
		{
			get
			{
				if (_collectedAnimations == null)
				{
					Rescan();
				}
				return _collectedAnimations;
			}
		}

		/// <summary>
		/// Collects the animations again, e.g. after new ones were added below.
		/// </summary>
		public void Rescan()
		{
			if (_collectedAnimations == null)
			{
				_collectedAnimations = new UIAnimationList();
			}
			_collectedAnimations.PopulateFrom(gameObject, true, null);
		}

		public void Play()
		{
			collectedAnimations.Play();
		}

		public void Stop()
		{
			collectedAnimations.Stop();
		}

		public void Pause()
		{
			collectedAnimations.Pause();
		}

		public void Resume()
		{
			collectedAnimations.Resume();
		}

		public bool IsPlaying()
		{
			return collectedAnimations.IsPlaying();
		}

		/// <summary>
		/// Stops the animations and puts them back on their first frame.
		/// </summary>
		public void Reset()
		{
			collectedAnimations.Stop();
			collectedAnimations.ForEach(a =>
			{
				if (a != null)
				{
					a.SetFirstFrame();
				}
			});
		}
	}
}
