/*
 * A modal offer showing two item packs side by side with a countdown. Create builds the dialog
 * from its prefab and fills it. The first pack plate is 900 wide and the second 600 wide and
 * unhighlighted. Buying from either plate closes the dialog and logs an analytics event when the
 * dialog was shown for the first time. Update refreshes the countdown through a DoRarely throttle
 * and closes the dialog once server time reaches the offer end.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class LimitedTimeOfferDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/Store/LimitedTimeOfferDialog";

		public LabelLocalization Title;
		public LabelLocalization TimeLeft;
		public Transform Pack1Container;
		public Transform Pack2Container;

		private DateTime _offerEndTime;
		private bool _firstTime;
		private readonly DoRarely _timerDoRarely = new DoRarely();
		
		public static LimitedTimeOfferDialog Create(LimitedTimeOfferRef offer, bool firstTime)
		{
			LimitedTimeOfferDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as LimitedTimeOfferDialog;
			dialog.Init(offer);
			// Set after Init, but the buy callbacks read _firstTime only when a purchase
			// completes, so they see this value.
			dialog._firstTime = firstTime;
		    return dialog;
		}

		private void Init(LimitedTimeOfferRef offer)
		{
			Title.nonLocalizedText = Strings.GetString("LID_LIMITED_TIME_OFFER_TITLE");

			ItemPackRef pack1 = Env.play.reference.Get<ItemPackRef>(offer.item_pack_1);
			ItemPackContentPlate plate1 = ItemPackContentPlate.Create();
			plate1.gameObject.PlaceUnder(Pack1Container);
			plate1.Init(pack1, 900, () =>
			{
				if (_firstTime)
				{
					Env.gameAnalytics.ECO__ITEM_RECOMMENDED_CLICKED(offer.id, pack1);
				}
				Destroy();
			});
		    
            ItemPackRef pack2 = Env.play.reference.Get<ItemPackRef>(offer.item_pack_2);
		    ItemPackContentPlate plate2 = ItemPackContentPlate.Create();
            plate2.gameObject.PlaceUnder(Pack2Container);
            plate2.Init(pack2, 600, () =>
            {
                    if (_firstTime)
                    {
                        Env.gameAnalytics.ECO__ITEM_RECOMMENDED_CLICKED(offer.id, pack2);
                    }
                    Destroy();
            });
		    plate2.TurnOffHighlight();

			// The end time is compared with server time, not the device clock.
			_offerEndTime = Env.offers.GetLimitedTimeOfferEndTime(offer);

			Init();
		}

		private void RefreshTime()
		{
			DateTime utcNow = Env.serverTime.UtcNow;
			if (utcNow < _offerEndTime)
			{
				TimeLeft.nonLocalizedText = Strings.GetStringFormat("LID_TIME_LEFT", UIUtil.ToStringStyle1(_offerEndTime - utcNow));
			}
			else
			{
				Destroy();
			}
		}

		private void Start()
		{
		}

		private void Update()
		{
			if (_timerDoRarely.DoEvery(1))
			{
				RefreshTime();
			}
		}
	}
}
