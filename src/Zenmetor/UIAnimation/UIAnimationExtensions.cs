using System;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	public static class UIAnimationExtensions
	{
		/// <summary>
		/// Calls the action for every animation on the component's object.
		/// </summary>
		public static void ForEachUIAnimation(this Component component, Action<UIAnimation> action)
		{
			foreach (UIAnimation animation in component.GetComponents<UIAnimation>())
			{
				action(animation);
			}
		}
	}
}
