/*
 * Builds a modal dialog for a rewarded video ad offer in one of several modes (watch, wait,
 * reward, free items). It turns on the UI group for that mode and fills titles, reward amounts and
 * icons from the offer's reward references. Create sets the mode, fills the content through
 * SetOffer and then calls Init. A WAIT dialog is kept in a static field, so a second WAIT request
 * returns the same instance until DestroyContent clears it. The buttons do nothing until the show
 * animation has finished. Pressing watch asks the ad wrapper to show the video and closes the
 * dialog, and closing reports the navigation recorded when the dialog was shown.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Analytics;

namespace Zenmetor.ContractKiller3
{
	public class CVAOfferDialog : ModalDialogContent
	{
		/// <summary>
		/// Passing NONE to Create leaves every content group inactive.
		/// </summary>
		public enum DialogType { NONE, WATCH, WAIT, REWARD, FREE_ITEMS };
		public DialogType cvaDialogType { get; private set; }
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/CVADialog";
		
		public GameObject watchGroup;
		public GameObject rewardGroup;
		public GameObject waitRewardGroup;
		public GameObject rewardInformBundle;
		public GameObject freeItemsGroup;
		public LabelLocalization rewardName;
		public LabelLocalization rewardAmount;
		public StoreItemIcon Icon;
		public LabelLocalization rewardCountText;
		
		public LabelLocalization watchTitle;
		public LabelLocalization watchMessage1;
		public LabelLocalization watchMessage2;
		public GameObject rewardStandardTitle;
		public GameObject reward2XTitle;
		public LabelLocalization reward2XLabel;
		public GameObject reward2XTitleHcIcon;
		public GameObject reward2XTitleScIcon;
		public GameObject reward2XTitleTcIcon;
		
		private CVAOfferRef _offer;
		private bool _isCVAWatchStarted;
		/// <summary>
		/// Set in ShowScaleAnimationFinished and reported in DestroyContent, so a dialog destroyed
		/// before its show animation ends reports the initial value.
		/// </summary>
		private string _originNav = string.Empty;
		/// <summary>
		/// Gates OnClosePressed and OnWatchVideoPressed until ShowScaleAnimationFinished has run.
		/// </summary>
		private bool _isShowed = false;
		
		/// <summary>
		/// The single open WAIT dialog, shared by all callers; cleared in DestroyContent.
		/// </summary>
		private static CVAOfferDialog _waitDialog;
		
		/// <summary>
		/// Only the three-argument Create sets this; DestroyContent invokes it after the base
		/// teardown.
		/// </summary>
		private System.Action _onDestroyAction;
		
		public static CVAOfferDialog Create(CVAOfferRef offer, DialogType dialogType, System.Action onDestroy)
		{
			CVAOfferDialog dialog = Create(offer, dialogType);
			// When an existing WAIT dialog is reused, this replaces the callback it was given
			// earlier.
			dialog._onDestroyAction = onDestroy;
			return dialog;
		}
		
		public static CVAOfferDialog Create(CVAOfferRef offer, DialogType dialogType)
		{
			// Reuses the open wait dialog without reapplying the offer, so the offer passed here
			// is ignored in that case.
			if(dialogType == DialogType.WAIT && _waitDialog != null)
			{ return _waitDialog; }
			
			CVAOfferDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as CVAOfferDialog;
			dialog.watchGroup.SetActive(dialogType == DialogType.WATCH);
			dialog.rewardGroup.SetActive(dialogType == DialogType.REWARD);
			dialog.waitRewardGroup.SetActive(dialogType == DialogType.WAIT);
			// Visible only in REWARD mode, but SetOffer hides it again when the offer is a
			// CVAMissionRewardRef with a known reward.
			dialog.rewardInformBundle.SetActive(dialogType == DialogType.REWARD);
			dialog.freeItemsGroup.SetActive(dialogType == DialogType.FREE_ITEMS);
			dialog.cvaDialogType = dialogType;
			// Must come after cvaDialogType is set, because SetOffer reads the mode to skip store
			// items for WAIT and to allow free spins only for FREE_ITEMS.
			dialog.SetOffer(offer);
			dialog.Init();
			if(dialogType == DialogType.WAIT)
			{ _waitDialog = dialog; }
			
			return dialog;
		}

		public static CVAOfferDialog GetActiveWaitDialog()
		{
			return _waitDialog;
		}
		
		public void OnClosePressed()
		{
			if (!_isShowed)
				return;

			Destroy();
		}
		
		void Update()
		{
			// Env.isCVA is polled every frame and cleared after one check, so a flag raised before
			// the dialog is shown is consumed without closing it.
			if (Env.isCVA)
			{
				OnClosePressed();
				Env.isCVA = false;
			}
		}
		
		public void OnWatchVideoPressed()
		{
			if (!_isShowed)
				return;

			ADebug.Log("DDD: CVAOfferDialog.OnWatchVideoPressed -> " + _offer.id);
			
			// Try to find current game bundle id zone in this offer
			string zone = string.Empty;
			// Takes the first zone id that contains the lowercased environment name; for example,
			// if the name is "Live", a zone id containing "live" matches.
			foreach(string zoneId in _offer.adColonyZoneIds)
			{
				if(zoneId.Contains(Env.ids.envName.ToString().ToLower()))
				{
					zone = zoneId;
					break;
				}
			}
			// If no zone matches, only an error is logged, but the dialog still marks the watch as
			// started and closes.
			if(!string.IsNullOrEmpty(zone))
			{
                AAds_Wrapper.buttonCVAPressed = true;
				AAds_Wrapper.Instance.ShowCVAVideoAd(_offer.id, zone);
			}
			else
			{
				ADebug.LogError("DDD: CVAOfferDialog.onWatchVideoPressed -> Failed to show adColony video with id = " + _offer.id);
			}
			
			// Setting this before Destroy stops DestroyContent from clearing the ad analytics for
			// a watch that was requested.
			_isCVAWatchStarted = true;
			Destroy();
		}
		
		public override void DestroyContent()
		{
			// The navigation event comes first, then the base teardown, the caller's callback, and
			// the wait-dialog cleanup.
			Env.gameAnalytics.NAV__NAVIGATION(_originNav);
			base.DestroyContent();
			LangUtils.InvokeEvent(_onDestroyAction);
			if(cvaDialogType == DialogType.WAIT)
			{
				_waitDialog = null;
				// Closing the wait dialog clears the shared instance and triggers a mail poll.
				Env.mail.Poll();
			}
			// Analytics for the ad are cleared only when a WATCH dialog closes without the watch
			// button having been pressed.
			if(!_isCVAWatchStarted && cvaDialogType == DialogType.WATCH)
			{ Env.gameAnalytics.Clear_CVA_AD(); }
		}

		public override void ShowScaleAnimationFinished()
		{
			base.ShowScaleAnimationFinished();
			
			if (cvaDialogType == DialogType.WATCH)
			{
				Env.gameAnalytics.AD__AD_WINDOW(_offer);
				Env.crittercism.LeaveBreadcrumb("ad_window");
			}
			
			Env.gameAnalytics.NAV__NAVIGATION("CVAOfferDialog" + cvaDialogType.ToString());
			_originNav = Calculator.GetOriginNavigation();
			_isShowed = true;
		}
		
		private void SetOffer(CVAOfferRef offer)
		{
			_offer = offer;
			// A null offer leaves all labels at their prefab defaults; the groups chosen in Create
			// stay as they are.
			if(_offer == null)
			{ return; }
			
			watchTitle.nonLocalizedText = Zenmetor.Localization.Strings.GetString(_offer.lid_titleOffer);
			watchMessage1.nonLocalizedText = Zenmetor.Localization.Strings.GetString(_offer.lid_text1Offer);
			watchMessage2.nonLocalizedText = Zenmetor.Localization.Strings.GetString(_offer.lid_text2Offer);
			rewardStandardTitle.SetActive(!(offer is CVAMissionDoubleRewardRef));
			reward2XTitle.SetActive(offer is CVAMissionDoubleRewardRef);
			// An empty reward id skips the lookup; the else branch then finds nothing either,
			// because it applies the same check.
			RewardRef rewardRef = string.IsNullOrEmpty(_offer.rewardItemId) ? null : Env.play.reference.Find<RewardRef>(_offer.rewardItemId);
			if(rewardRef != null)
			{
				// For mission rewards, the first non-zero currency in the order sc, tc, hc wins.
				// For example, sc 0 and tc 50 loads the tc icon and shows "50". If all three are
				// zero, no icon is loaded.
				if(offer is CVAMissionRewardRef)
				{
					rewardInformBundle.SetActive(false);
					reward2XLabel.nonLocalizedText = "2x";
					
					string iconPrefabPath = string.Empty;
					if(rewardRef.sc != 0)
					{
						iconPrefabPath = "GUI/Menu/Prefabs/CurrencyScSmall";
						rewardCountText.nonLocalizedText = rewardRef.sc.ToString();
						reward2XTitleScIcon.SetActive(true);
					}
					else if(rewardRef.tc != 0)
					{
						iconPrefabPath = "GUI/Menu/Prefabs/CurrencyTcSmall";
						rewardCountText.nonLocalizedText = rewardRef.tc.ToString();
						reward2XTitleTcIcon.SetActive(true);
					}
					else if(rewardRef.hc != 0)
					{
						iconPrefabPath = "GUI/Menu/Prefabs/CurrencyHcSmall";
						rewardCountText.nonLocalizedText = rewardRef.hc.ToString();
						reward2XTitleHcIcon.SetActive(true);
					}
					if(!string.IsNullOrEmpty(iconPrefabPath))
					{
						GameObject prefab = Utils.LoadAndInstantiate(iconPrefabPath);
						Utils.PlaceUnderAndApplyLayer(prefab, Icon.transform);
					}
				}
				// Only the first store item is shown, and its amount string is formatted with a
				// quantity of 1.
				if(rewardRef.store_item_ids.Count > 0 && cvaDialogType != DialogType.WAIT)
				{
					StoreItemRef itemRef = Env.play.reference.Find<StoreItemRef>( rewardRef.store_item_ids[0] );
					if(itemRef != null)
					{
						rewardName.nonLocalizedText = Zenmetor.Localization.Strings.GetString(itemRef.Get_lid());
						string localizedStringAmounts = Zenmetor.Localization.Strings.GetString(itemRef.Get_lid_amounts());
						rewardAmount.nonLocalizedText = !string.IsNullOrEmpty(localizedStringAmounts) ? string.Format(localizedStringAmounts, 1) : string.Empty;
						string iconPath = itemRef.Get_icon_large_path();
						if(string.IsNullOrEmpty(iconPath))
						{ iconPath = itemRef.Get_icon_small_path(); }
						Icon.Init(iconPath);
					}
				}
			}
			else
			{
				MysteryBoxFreeSpinRef freeSpinRef = string.IsNullOrEmpty(_offer.rewardItemId) ? null : Env.play.reference.Find<MysteryBoxFreeSpinRef>(_offer.rewardItemId);
				// A free spin is shown only in FREE_ITEMS mode, using the icon of the first
				// mystery box it lists.
				if(freeSpinRef != null && cvaDialogType == DialogType.FREE_ITEMS)
				{
					MysteryBoxRef boxRef = Env.play.reference.Find<MysteryBoxRef>(freeSpinRef.mystery_box_id[0]);
					if(boxRef != null)
					{
						string iconPath = boxRef.Get_icon_large_path();
						if(string.IsNullOrEmpty(iconPath))
						{ iconPath = boxRef.Get_icon_small_path(); }
						Icon.Init(iconPath);
					}
				}
			}
		}
	}
}
