/*
 * Runs the endless-mode unlock shop. Create logs the click, Init reports navigation, and
 * OnTryValidateIAPs fills at once from validated products or shows a loading panel until the IAP
 * service answers with Fill or a retry panel. Fill places up to three unlock packs into the fixed
 * plates slots, each an EndlessModeBankPlate whose taps request the store purchase directly.
 * Subscriptions made in Start are released in OnDestroy; the currency and connectivity handlers do
 * nothing, while a completed purchase refills the slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.Platform;
using static Zenmetor.Platform.Networking;
using Zenmetor.Plugins.AAds.IAPs;
using Zenmetor.IAP;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class EndlessModeBankDialog : ModalDialogContent, Message.ISubscriber, MessageCountableAmountChanged.ISubscriber, MessageIAPPurchaised.ISubscriber
	{
		public UIWidget Background;
		public GameObject LoadPart;
		public GameObject RetryPart;
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/EndlessModeBankDialog";
		public Transform[] plates;
		
		public override bool IsScaleAnimationEnabled()
		{
			return false;
		}

		public static EndlessModeBankDialog Create()
		{
			Env.gameAnalytics.IAPS__ADD_CURRENCY_BTN_CLICKED(new Analytics.IAPContext());
			var dlg = ModalDialog.CreateFrom(RESOURCE_PATH) as EndlessModeBankDialog;
			dlg.Init();
			dlg.OnTryValidateIAPs();
			return dlg;
		}

		public override void Init()
		{
			base.Init();
			Env.gameAnalytics.NAV__NAVIGATION("bank");
		}

		public void OnTryValidateIAPs()
		{	
			if (Env.iaps.IAP.GetValidatedProducts() != null && Env.iaps.IAP.GetValidatedProductsCount() > 0)
			{
				Fill();
				return;
			}
			
			LoadPart.SetActive(true);
			RetryPart.SetActive(false);
			
			Env.iaps.BeginIAPs(
				() => { if (this != null) Fill(); },
				() => { if (this != null) { LoadPart.SetActive(false); RetryPart.SetActive(true); } }
			);
		}
		
		public void OnCountableAmountChanged(string id, long amount)
		{
		}
		
		public void OnIAPPurchaised()
		{
			Fill();
		}
	
		public void OnClosePressed()
		{
			Env.gameAnalytics.NAV__NAVIGATION(Analytics.Calculator.GetOriginNavigation());
			Env.playhaven.BankClose();
			Destroy();
		}

		void OnConnectionStatusChanged(InternetConnectionStatus unused)
		{
		}
		
		void Start()
		{
			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
			GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);
			Networking.onConnectionStatusChanged += OnConnectionStatusChanged;
			Env.playhaven.BankLaunch();
		}
		
		void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);		
			Networking.onConnectionStatusChanged -= OnConnectionStatusChanged;
		}

		/// <summary>
		/// Requests the purchase with the lowercased product id, with no confirmation dialog in
		/// between.
		/// </summary>
		private void OnPurchasePressed(IAPRef iapRef)
		{
			AIAP_Wrapper.Instance.RequestPurchase(iapRef.product_id.ToLower());

		}

		/// <summary>
		/// Clears only the first child of each slot. Deactivating and detaching first matters
		/// because Destroy is deferred to the end of the frame; otherwise the old icon would stay
		/// visible and remain child 0 while Fill places the new one.
		/// </summary>
		private void DestroyPlates()
		{
			foreach (Transform plate in plates)
			{
				if (plate.childCount > 0)
				{
					Transform go = plate.GetChild(0);
					go.gameObject.SetActive(false);
					go.parent = null;
					GameObject.Destroy(go.gameObject);
				}
			}
		}

		private void Fill()
		{	
			LoadPart.SetActive(false);
			RetryPart.SetActive(false);

			List<IAPRef> iaps 				= RefUtils.FindAllIAPRefsByPlatform(Env.play.reference, PlatformType.ANDROID);
			IEnumerable<IIAPProduct> iapProducts	= Env.iaps.IAP.GetValidatedProducts();
			// Only packs in the endlessmode_unlock category, sorted by item order, are candidates.
			List<ItemPackRef> items = Env.play.reference.GetAll<ItemPackRef>().FindAll(i => i.Get_category_id() == "endlessmode_unlock");
			items.Sort(Env.play.CompareItemsByOrder);

			DestroyPlates();

			string platform = IDs.GetPlatformPostfix();
			int plateIndex = 0;
			foreach (ItemPackRef item in items)
			{
				string iapId = item.Get_iap_id();
				// Prefers the platform-specific IAP id, the iap id plus the platform postfix, and
				// falls back to the plain id.
				IAPRef iapRef = iaps.Find(i => i.id == iapId + platform);
				if(iapRef == null)
				{
					iapRef = iaps.Find(i => i.id == iapId);
				}
				if (iapRef == null)
				{
					continue;
				}

				string productId = iapRef.Get_product_id();
				if (string.IsNullOrEmpty(productId)) continue;
				IIAPProduct iapProduct = iapProducts.FirstOrDefault(p => productId == p.productIdentifier);
				if (iapProduct == null) continue;
				if (item.Get_hidden()) continue;
				if (!Env.store.IsItemAvailable(item)) continue;

				string icon_path = item.Get_icon_pack_id();
				GameObject iconGO = Utils.LoadAndInstantiate(icon_path);
				Utils.PlaceUnderAndApplyLayer(iconGO, plates[plateIndex]);
				var plate = iconGO.GetComponent<EndlessModeBankPlate>();

				// Weapon icons are passed only for packs with more than one store item; a
				// single-item pack gets an empty list.
				List<StoreItemRef> weapons = new List<StoreItemRef>();
				if (item.storeItems.Count > 1)
				{
					foreach (StoreItemRef weapon in item.storeItems)
					{
						weapons.Add(weapon);
					}
				}

				plate.Init(iapProduct, iapRef, OnPurchasePressed, item.Get_icon_small_path(), weapons);
				// The slot index advances only for placed plates, so skipped packs leave no gaps,
				// and filling stops after three.
				plateIndex++;
				
				if(plateIndex >= 3)
				{
					break;
				}
			}
		}
	}
}
