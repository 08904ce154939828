/*
 * A purchase button that shows a price in one of four currencies and forwards presses to an owner
 * through IReceiver. Init must run before OnPressed or SetLocked, because both use the currency,
 * number and receiver that Init stores.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class ButtonBuy : MonoBehaviour
	{
		public LabelLocalization Number;
		public GameObject SCIcon;
		public GameObject HCIcon;
		public GameObject TCIcon;
		public GameObject FCIcon;
		public GameObject SCBackground;
		public GameObject HCBackground;
		public GameObject TCBackground;
		public GameObject FCBackground;

		private CountableItemType _currency;
		private long _number;
		public IReceiver _receiver;

		/// <summary>
		/// Stores the values before drawing them, so SetLocked(false) can later redraw the same
		/// number.
		/// </summary>
		public void Init(CountableItemType currency, long number, IReceiver receiver)
		{
			_currency = currency;
			_number = number;
			_receiver = receiver;

			SetCurrency(_currency);
			SetNumber(_number);
		}

		public void OnPressed()
		{
			_receiver.OnBuyButtonPressed(_currency, _number);
		}


		/// <summary>
		/// While locked, the label shows the localized locked text. Unlocking redraws from the
		/// stored _number, so the price comes back unchanged.
		/// </summary>
		public void SetLocked(bool locked)
		{
			if (locked)
			{
				Number.nonLocalizedText = Strings.GetString("LID_LOCKED");
			}
			else
			{
				SetNumber(_number);
			}
		}

		/// <summary>
		/// At most one icon and its matching background are active. A currency outside these four
		/// hides all eight objects.
		/// </summary>
		private void SetCurrency(CountableItemType currency)
		{
			SCIcon.SetActive(currency == CountableItemType.sc);
			HCIcon.SetActive(currency == CountableItemType.hc);
			TCIcon.SetActive(currency == CountableItemType.tc);
			FCIcon.SetActive(currency == CountableItemType.fc);

			SCBackground.SetActive(currency == CountableItemType.sc);
			HCBackground.SetActive(currency == CountableItemType.hc);
			TCBackground.SetActive(currency == CountableItemType.tc);
			FCBackground.SetActive(currency == CountableItemType.fc);
		}

		private void SetNumber(long number)
		{
			Number.nonLocalizedText = UIUtil.ToShortString(number);
		}

		public interface IReceiver
		{
			void OnBuyButtonPressed(CountableItemType currency, long number);
		}
	}
}
