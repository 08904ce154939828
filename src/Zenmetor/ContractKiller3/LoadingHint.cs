/*
 * Shows loading hint text received through LoadingHintMessage and hides it on a timer. A non-empty
 * message sets the label, cancels any pending hide and plays the show animation if the hint is
 * hidden. An empty message schedules hiding five seconds later, checked every frame in Update.
 */
namespace Zenmetor.ContractKiller3
{
	using Zenmetor.UIAnimation;

	using UnityEngine;

	public class LoadingHint : MonoBehaviour, LoadingHintMessage.ISubscriber
	{
		public UIAnimationAutoPlay animStarter;
		public LabelLocalization messageLabel;
		
		/// <summary>
		/// -1 means no hide pending; otherwise it is the real-time second after which Update hides
		/// the hint.
		/// </summary>
		private float _timeForHideMessage = -1f;

		private void Awake()
		{
			GameMessenger.Get<LoadingHintMessage>().Subscribe(this);
			animStarter.gameObject.SetActive(false);
		}

		public void OnLoadingHint(string message)
		{
			if (string.IsNullOrEmpty(message))
			{
				_timeForHideMessage = Env.realTime.SinceStartup + 5f;
			}
			else
			{
				_timeForHideMessage = -1f;
				messageLabel.nonLocalizedText = message;
				
				if (!animStarter.gameObject.activeSelf)
				{
					animStarter.gameObject.SetActive(true);
					animStarter.Play();
				}
			}
		}

		private void Update()
		{
			if (_timeForHideMessage > 0f && _timeForHideMessage < Env.realTime.SinceStartup)
			{
				_timeForHideMessage = -1f;
				animStarter.gameObject.SetActive(false);
			}
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
	}
}
