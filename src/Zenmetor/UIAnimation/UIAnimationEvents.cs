using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// An animation that changes nothing itself but calls actions at given points of its play:
	/// AddEvent(0.5f, ...) calls halfway, AddEvent(1f, ...) at the end.
	/// </summary>
	public class UIAnimationEvents : UIAnimation
	{
		private class TimedEvent
		{
			public float time;
			public Action action;
			public bool done;
		}

		private readonly List<TimedEvent> _events = new List<TimedEvent>();

		public UIAnimationEvents AddEvent(float time, Action action)
		{
			_events.Add(new TimedEvent { time = time, action = action });
			return this;
		}

		public UIAnimationEvents Setup(float startDelay, float duration, Interpolators.EasingType easingType = Interpolators.EasingType.Linear)
		{
			SetupTiming(startDelay, duration, easingType);
			return this;
		}

		protected override void OnPlayStart()
		{
			for (int i = 0; i < _events.Count; i++)
			{
				_events[i].done = false;
			}
		}

		protected override void Apply(float value)
		{
			// Events follow the play's own progress, not the eased value.
			for (int i = 0; i < _events.Count; i++)
			{
				TimedEvent e = _events[i];
				if (!e.done && factor >= e.time - 0.0001f)
				{
					e.done = true;
					e.action.InvokeEvent();
				}
			}
		}
	}
}
