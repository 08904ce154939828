/*
 * A purchase button that shows one currency icon and a shortened price, and invokes the callback
 * given to Init when clicked. Only the icon matching the currency is active, so a currency other
 * than sc, hc or tc leaves all three hidden.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class EquipmentBuyButton : MonoBehaviour
	{
		public LabelLocalization CurrencyAmountLabel;
		public GameObject SCIcon;
		public GameObject HCIcon;
		public GameObject TCIcon;
		
		private Action _onClick;



		public void OnButtonClicked()
		{
			LangUtils.InvokeEvent(_onClick);
		}

		public void Init(CountableItemType currency, int price, Action onClick)
		{
			_onClick = onClick;
			
			SCIcon.SetActive(currency == CountableItemType.sc);
			HCIcon.SetActive(currency == CountableItemType.hc);
			TCIcon.SetActive(currency == CountableItemType.tc);
			CurrencyAmountLabel.nonLocalizedText = UIUtil.ToShortString(price);
		}

	}
}
