/*
 * Once per second, shows the time left on the current limited-time offer and hides itself when
 * there is none. The state handler fires only when the plate switches between having an offer and
 * not having one. Unity does not run Update on an inactive object, so after the plate hides,
 * Refresh must be called from outside to show it again. ShowDialog opens the offer dialog only
 * when an offer is active.
 */
namespace Zenmetor.ContractKiller3
{
	using System;
	using UnityEngine;

	public class LimitedTimeOfferPlate : MonoBehaviour 
	{
		public LabelLocalization Label;

		private Action _stateUpdateHandler;

		DoRarely _timerDoRarely = new DoRarely();

		private void Update()
		{
			if (_timerDoRarely.DoEvery(1))
				Refresh();
		}

		public bool IsActive()
		{
			return gameObject.activeSelf;
		}

		public void Refresh()
		{
			TimeSpan timeLeft;
			var hadOfferBefore = gameObject.activeSelf;

			if (Env.offers.HasActualLimitedTimeOffer(out timeLeft))
			{
				Label.nonLocalizedText = timeLeft.ToStringStyle1();
				gameObject.SetActive(true);

				if(!hadOfferBefore)
					if (_stateUpdateHandler != null)
						_stateUpdateHandler();
			}
			else
			{
				gameObject.SetActive(false);

				if (hadOfferBefore)
					if (_stateUpdateHandler != null)
						_stateUpdateHandler();
			}
		}

		public void ShowDialog()
		{
			var item = Env.offers.GetActiveLimitedTimeOffer();
			if (item != null)
			{
				LimitedTimeOfferDialog.Create(item, false);
			}
		}

		public void SetStateUpdateHandler(Action stateUpdateHandler)
		{
			_stateUpdateHandler = stateUpdateHandler;
		}
	}
}
