/*
 * Fades an element in or out only when its state changes. Showing activates the object before
 * fading in, and hiding fades out and deactivates the object once the fade finishes.
 */
namespace Zenmetor.ContractKiller3
{
	using Zenmetor.UIAnimation;
	using UnityEngine;

	public class FingerScan : MonoBehaviour
	{
		public UIAnimationAlphaPanel AppearAnimation;
		protected bool _active = true;

		void Awake()
		{

		}

		public virtual void Toggle(bool toggle)
		{
			if (_active != toggle)
			{
				_active = toggle;
				AppearAnimation.from = toggle ? 0 : 1;
				AppearAnimation.to = toggle ? 1 : 0;
				AppearAnimation.ForcePlay();
				if (toggle)
				{
					this.gameObject.SetActive(true);
					AppearAnimation.onFinish = null;
				}
				else
				{
					AppearAnimation.onFinish = () => this.gameObject.SetActive(false);
				}
			}
		}
	}
}
