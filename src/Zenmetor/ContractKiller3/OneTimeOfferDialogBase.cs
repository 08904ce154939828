/*
 * Shared base for one-time offer popups: SetOffer records the offer, sets the title and reports
 * the popup as opened, and DestroyContent reports it closed with the same id, so SetOffer must run
 * before the dialog is destroyed.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public abstract class OneTimeOfferDialogBase : ModalDialogContent
	{
		public LabelLocalization Title;

		protected OneTimeOfferRef _offer;

		public void OnClosePressed()
		{
			StandardDialog.CreateYesNo(Strings.GetString("LID_ONE_TIME_OFFER_CLOSING_CONFIRMATION_TITLE"), Strings.GetString("LID_ONE_TIME_OFFER_CLOSING_CONFIRMATION_MESSAGE"), Destroy, null);
		}

		public override void DestroyContent()
		{
			Env.offers.OnOneTimeOfferPopupClosed(_offer.id);
			base.DestroyContent();
		}

		protected virtual void SetOffer(OneTimeOfferRef offer)
		{
			_offer = offer;
			Title.nonLocalizedText = Strings.GetString(offer.lid_title);
			Env.offers.OnOneTimeOfferPopupOpened(_offer.id);
		}
	}
}
