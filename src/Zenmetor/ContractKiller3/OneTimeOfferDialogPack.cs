/*
 * Shows a one-time offer for an item pack: SetOffer builds a pack content plate under PackOffset,
 * whose action logs the offer click to analytics and closes the dialog.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class OneTimeOfferDialogPack : OneTimeOfferDialogBase
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/OneTimeOfferDialogPack";

		public Transform PackOffset;

		public static OneTimeOfferDialogPack Create(OneTimeOfferRef offer)
		{
			OneTimeOfferDialogPack dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as OneTimeOfferDialogPack;
			dialog.SetOffer(offer);
			dialog.Init();
			return dialog;
		}

		protected override void SetOffer(OneTimeOfferRef offer)
		{
			base.SetOffer(offer);

			var item = Env.play.reference.Get<StoreItemRef>(offer.Get_store_item_id());
			var pack = item as ItemPackRef;
			var packContentPlate = ItemPackContentPlate.Create();
			Utils.PlaceUnder(packContentPlate.gameObject, PackOffset);
			// The delegate captures offer and item, so the analytics call still has them when the
			// plate fires after SetOffer has returned.
			packContentPlate.Init(pack, 900, delegate
			{
				Env.gameAnalytics.ECO__ITEM_RECOMMENDED_CLICKED(offer.id, item);
				Destroy();
			});
		}
	}
}
