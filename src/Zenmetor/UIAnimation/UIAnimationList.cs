using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// A group of animations played, stopped and waited for together.
	/// </summary>
	public class UIAnimationList : List<UIAnimation>
	{
		public UIAnimationList()
		{
		}

		public UIAnimationList(int capacity)
			: base(capacity)
		{
		}

		/// <summary>
		/// Replaces the contents with the animations found on the object and below it that pass
		/// the filter.
		/// </summary>
		public void PopulateFrom(GameObject root, bool includeInactive, Predicate<UIAnimation> filter)
		{
			Clear();
			foreach (UIAnimation animation in root.GetComponentsInChildren<UIAnimation>(includeInactive))
			{
				if (filter == null || filter(animation))
				{
					Add(animation);
				}
			}
		}

		public void Play()
		{
			ForEachAlive(a => a.Play());
		}

		public void ForcePlay()
		{
			ForEachAlive(a => a.ForcePlay());
		}

		public void Stop()
		{
			ForEachAlive(a => a.Stop());
		}

		public void StopAndClear()
		{
			Stop();
			Clear();
		}

		public void Pause()
		{
			ForEachAlive(a => a.Pause());
		}

		public void Resume()
		{
			ForEachAlive(a => a.Resume());
		}

		/// <summary>
		/// True while any animation of the list runs (removed ones count as ended).
		/// </summary>
		public bool IsPlaying()
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i] != null && this[i].isPlaying)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The animation that ends last, so a callback put on it comes after all the others. Of
		/// animations as long, the later one ends later in its frame (it updates after). Looped
		/// animations never end, so they count only when every animation loops. Null for an empty
		/// list.
		/// </summary>
		public UIAnimation GetLongest()
		{
			UIAnimation longest = null;
			foreach (UIAnimation animation in this)
			{
				if (animation == null)
				{
					continue;
				}
				if (longest == null
					|| (longest.looped && !animation.looped)
					|| (longest.looped == animation.looped && animation.GetTotalTime() >= longest.GetTotalTime()))
				{
					longest = animation;
				}
			}
			return longest;
		}

		/// <summary>
		/// Sets how fast every animation of the list runs (1 is normal speed).
		/// </summary>
		public void SetupSpeed(float speed)
		{
			ForEachAlive(a => a.speed = speed);
		}

		private void ForEachAlive(Action<UIAnimation> action)
		{
			foreach (UIAnimation animation in ToArray())
			{
				if (animation != null)
				{
					action(animation);
				}
			}
		}
	}
}
