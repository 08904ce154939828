/*
 * Extends the badge with a countdown label whose color follows the badge text color on every
 * refresh.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BadgeVisualWithTimer : BadgeVisual
	{
		public UITimerLabel Timer;

		private UILabel _timer;

		public override void Refresh( string text, string backColor, string textColor )
		{
			base.Refresh( text, backColor, textColor );

			_timer.color = _label.color;
		}

		public void UpdateTimer(int time)
		{
			Timer.UpdateTimer(time);

			// A positive time shows the badge, while zero or less leaves its visibility unchanged.
			if(time > 0)
			{
				gameObject.SetActive(true);
			}
		}

		protected override void Awake()
		{
			base.Awake();

			_timer = Timer.gameObject.GetComponent<UILabel>();
		}
	}
}
