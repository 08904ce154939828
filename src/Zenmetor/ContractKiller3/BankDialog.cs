/*
 * Runs the hard-currency bank dialog. Create builds it from a prefab, Init prepares hidden page
 * dots, and OnTryValidateIAPs fills the grid at once from validated products or shows a loading
 * panel until the IAP service answers with Fill or a retry panel. Fill creates one BankPlate per
 * eligible product, and each plate calls back into OnPurchasePressed. Start subscribes to
 * currency, purchase and connectivity events, which OnDestroy releases. Update polls shared Env
 * flags and keeps the video, offer and free-advertise buttons current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Platform;
using static Zenmetor.Platform.Networking;
using Zenmetor.Plugins.AAds.IAPs;
using Zenmetor.IAP;
using Zenmetor.Localization;
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BankDialog : ModalDialogContent, Message.ISubscriber, MessageCountableAmountChanged.ISubscriber, MessageIAPPurchaised.ISubscriber
	{
		public LabelLocalization SoftCurrencyLabel;
		public LabelLocalization HardCurrencyLabel;

		public UIWidget Background;
		public UIGrid Grid;
		public UIScrollView ScrollView;
		public ProgressDotsControl DotsControl;
		public int DotsAmount;
		public UIButton WatchVideoButton;
		public UIButton GetMoreButton;
		public GameObject LoadPart;
		public GameObject RetryPart;
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/BankDialog";
		private bool _watchVideoEnabled = true;
		private bool _getMoreEnabled = true;
		private DoRarely _freeAdvertiseRarely = new DoRarely();
		/// <summary>
		/// Maps each advertise source to its button; filled in Awake, then walked by
		/// UpdateFreeAdvertiseButtons to drive each button's FreeAdvertiseButton component.
		/// </summary>
		private Dictionary<Services.FreeAdvertise.Source, UIButton> _promoteButtons = new Dictionary<Services.FreeAdvertise.Source, UIButton>();
		
		public override bool IsScaleAnimationEnabled()
		{
			return false;
		}

		/// <summary>
		/// Init runs before OnTryValidateIAPs so the dots already exist, and are hidden, before
		/// Fill may show them straight away.
		/// </summary>
		public static BankDialog Create()
		{
			Env.gameAnalytics.IAPS__ADD_CURRENCY_BTN_CLICKED(new Analytics.IAPContext());
			var dlg = ModalDialog.CreateFrom(RESOURCE_PATH) as BankDialog;
			dlg.Init();
			dlg.OnTryValidateIAPs();
			return dlg;
		}

		public override void Init()
		{
			base.Init();
			Env.gameAnalytics.NAV__NAVIGATION("bank");

			DotsControl.Create(DotsAmount);
			DotsControl.gameObject.SetActive(false);
		}

		public void OnTryValidateIAPs()
		{	
			// Products validated by an earlier visit let the grid fill immediately, with no
			// loading state.
			if (Env.iaps.IAP.GetValidatedProducts() != null && Env.iaps.IAP.GetValidatedProductsCount() > 0)
			{
				Fill();
				return;
			}

			LoadPart.SetActive(true);
			RetryPart.SetActive(false);

			// this != null uses Unity's destroyed-object check, so an answer that arrives after
			// the dialog closed neither fills nor flips panels; failure swaps the loader for the
			// retry panel.
			Env.iaps.BeginIAPs(
				() => { if (this != null) Fill(); },
				() => { if (this != null) { LoadPart.SetActive(false); RetryPart.SetActive(true); } }
			);
		}

		void Awake()
		{
			_promoteButtons.Add(Services.FreeAdvertise.Source.GetMore, GetMoreButton);
			_promoteButtons.Add(Services.FreeAdvertise.Source.WatchVideo, WatchVideoButton);
		}
		
		void Start()
		{
			UpdateSC();
			UpdateHC();

			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
			GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);

			_watchVideoEnabled = AAds_Wrapper.Instance.IsVideoAdPreloaded("videoads");
			_getMoreEnabled = true;
			WatchVideoButton.gameObject.SetActive(_watchVideoEnabled);
			GetMoreButton.gameObject.SetActive(_getMoreEnabled);
			UpdateButtonsActivity();
			Networking.onConnectionStatusChanged += OnConnectionStatusChanged;
			Env.playhaven.BankLaunch();

			UpdateFreeAdvertiseButtons();
		}
		
		void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);		
			Networking.onConnectionStatusChanged -= OnConnectionStatusChanged;
		}

		/// <summary>
		/// Polls shared flags each frame: isBankOpen closes this dialog and refreshBank rebuilds
		/// the grid, and each flag is cleared after acting so it fires once.
		/// </summary>
		void Update()
		{
			UpdateFreeAdvertiseButtons();
			if (Env.isBankOpen)
			{
				OnClosePressed();
				Env.isBankOpen = false;
			}
			if (Env.refreshBank)
			{
				Fill();
				Env.refreshBank = false;
			}
			UpdateButtonsActivity();
		}

		/// <summary>
		/// Only the soft or hard currency ids refresh a label; any other id still rechecks button
		/// state.
		/// </summary>
		public void OnCountableAmountChanged(string id, long amount)
		{
			if (id == CountableItem.id(CountableItemType.sc))
			{
				UpdateSC();
			}
			else if (id == CountableItem.id(CountableItemType.hc))
			{
				UpdateHC();
			}
			UpdateButtonsActivity();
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

		public void OnWhatchVideoTapped()
		{
			AAds_Wrapper.Instance.showDirectFreeVideos();
		}

		public void OnGetMoreTapped()
		{
			Env.isOfferWallClosed = true;
			AAds_Wrapper.Instance.LaunchFreeCredits();
		}

		public void OnScrollValueChange()
		{
			DotsControl.UpdateForProgress(ScrollView.horizontalScrollBar.value);
		}

		private void OnConnectionStatusChanged(InternetConnectionStatus unused)
		{
			UpdateButtonsActivity();
		}

		/// <summary>
		/// containsReward comes from the plate's reward badge. With a reward, confirming the
		/// BeforeBuy dialog starts the purchase, and a success shows the AfterBuy dialog;
		/// cancelling does nothing. Without one, the purchase starts with no callback.
		/// </summary>
		private void OnPurchasePressed(IAPRef iapRef, string price, bool containsReward)
		{
			if (containsReward)
			{
				IAPRewardRef rewardRef = Env.play.rules.GetIAPRewardRef(iapRef);
				IAPPurchaseRewardDialog.Create(IAPPurchaseRewardDialog.Type.BeforeBuy, iapRef, rewardRef, price, () =>
				{
					Env.play.PurchaseIAP(iapRef, false, () => OnIAPPurchaseSucceeded(iapRef, rewardRef));
				}, () => { });				
			}
			else
			{
				Env.play.PurchaseIAP(iapRef, false, null);
			}

		}

		private void OnIAPPurchaseSucceeded(IAPRef iap, IAPRewardRef rewardRef)
		{
			IAPPurchaseRewardDialog.Create(IAPPurchaseRewardDialog.Type.AfterBuy, iap, rewardRef, string.Empty, () => { }, () => { });
		}

		/// <summary>
		/// The scan runs only when _freeAdvertiseRarely allows it. A button shows its badge only
		/// while it is visible and enabled and the reward events accept its source, and the out
		/// parameter becomes the badge text; every other button has its badge hidden.
		/// </summary>
		private void UpdateFreeAdvertiseButtons()
		{
			if (_freeAdvertiseRarely.DoEvery(30))
			{
				string parameter = string.Empty;
				foreach (Services.FreeAdvertise.Source source in _promoteButtons.Keys)
				{
					UIButton uiButton = _promoteButtons[source];
					bool windowEnabled = uiButton.gameObject.activeSelf && uiButton.isEnabled;
					FreeAdvertiseButton freeAdvertiseButton = uiButton.GetComponent<FreeAdvertiseButton>();
					if (windowEnabled)
					{
						bool test = Env.rewardEvents.TestFreeAdvertise(source, out parameter);
						freeAdvertiseButton.Activate(test, parameter);
					}
					else
					{
						freeAdvertiseButton.Deactivate();
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the grid from scratch: old plates are destroyed first, so repeated calls from
		/// refresh or purchase events do not stack duplicates.
		/// </summary>
		private void Fill()
		{
			DotsControl.gameObject.SetActive(true);
			LoadPart.SetActive(false);
			RetryPart.SetActive(false);

			List<Zenmetor.ContractKiller3.Model.IAPRef> iaps = RefUtils.FindAllIAPRefsByPlatform(Env.play.reference, PlatformType.ANDROID);
			iaps.Sort(Env.play.CompareIAPsByItemOrder);

			IEnumerable<IIAPProduct> iapProducts = Env.iaps.IAP.GetValidatedProducts();
			// A player with any past IAP counts as a donator, which hides refs that carry the
			// hidden-if-donator flag.
			bool donator = Env.play.rules.gameState.PlayerData.IAPsPurchased > 0;

			Grid.transform.DestroyChildren();

			foreach (Zenmetor.ContractKiller3.Model.IAPRef iapRef in iaps)
			{
				string productId = iapRef.Get_product_id();
				IIAPProduct iapProduct = iapProducts.FirstOrDefault(p => productId == p.productIdentifier);
				if (iapProduct == null) continue;
				if (donator && iapRef.Get_hidden_if_donator()) continue;

				StoreItemRef storeItemRef = Env.play.reference.Get<StoreItemRef>(iapRef.Get_store_item_id());
				// Hidden store items are skipped, except ids containing "sub" that GWH_Wrapper
				// reports as recommended.
				if (storeItemRef.Get_hidden()) 
				{
                    if (productId.Contains("sub"))
                    {
                        if (!GWH_Wrapper.Instance.IsRecommended(productId)) continue;
                    }
                    else
					    continue;
				}

				if (storeItemRef.item.id != CountableItem.id(CountableItemType.hc)) continue;

				GameObject plateGO = Utils.LoadAndInstantiate("GUI/Common/Prefabs/BankPlate");
				Utils.PlaceUnderAndApplyLayer(plateGO, Grid.transform);
				var plate = plateGO.GetComponent<BankPlate>();
				// This one product id becomes the free card, which BankPlate sets up and handles
				// separately.
				if (productId.Equals("com.zenmetor.contractkiller3.gold_pack_1_free"))
					plate.Init(iapProduct, iapRef, true, OnPurchasePressed);
				else
					plate.Init(iapProduct, iapRef, false, OnPurchasePressed);
				plate.GetComponent<UIDragScrollView>().scrollView = ScrollView;
			}

			Grid.Reposition();
			ScrollView.ResetPosition();
		}

		/// <summary>
		/// The video button is hidden unless the player is online and an ad is preloaded; the
		/// get-more button stays visible but is disabled while offline.
		/// </summary>
		private void UpdateButtonsActivity()
		{
			bool connected = Env.Online;
			WatchVideoButton.gameObject.SetActive(connected && AAds_Wrapper.Instance.IsVideoAdPreloaded("videoads"));
			if (_getMoreEnabled)
			{
				GetMoreButton.SetEnabled(connected);
			}
		}

		private void UpdateSC()
		{
			// Before game services start the label keeps its previous value; after that the
			// animated count is shown through ToShortString.
			if (Env.flags.Has(EnvFlags.GameServicesStarted))
			{
				SoftCurrencyLabel.SetCountAndAnimate(Env.play.rules.SoftCurrency, f => UIUtil.ToShortString((long)f));
			}
		}

		private void UpdateHC()
		{
			if (Env.flags.Has(EnvFlags.GameServicesStarted))
			{
				HardCurrencyLabel.SetCountAndAnimate(Env.play.rules.HardCurrency, f => UIUtil.ToShortString((long)f));
			}
		}
	}
}
