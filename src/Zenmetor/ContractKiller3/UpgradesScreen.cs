/*
 * Shows the upgrade tree of one base or weapon item, taken from an
 * IUpgradableParameterInfoProvider, with plates placed by upgrade level along X and by parameter
 * row along Y, for the provider's current upgrade tier only. Init must run first: it sets the
 * provider, icon, labels, lock state and parameter rows, then builds plates and picks a default
 * selection. A purchase goes from OnBuyButtonPressed through Env.play.TryToBuy to Buy and
 * ProceedBuy, and the provider's completion callback refreshes the lock line, plates and panels. A
 * tier change rebuilds the tree through TierChangeReorganization, and an expired watchdog item
 * runs the same refresh as a purchase. OnDeactivate reverses the Calculator call and the message
 * subscription made in Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using EasingType = Zenmetor.UIAnimation.Interpolators.EasingType;
using UnityEngine;
using Analytics;

namespace Zenmetor.ContractKiller3
{
	public class UpgradesScreen: TreeNodesScreen, ButtonBuy.IReceiver, Message.ISubscriber, MessageWatchdogItemExpired.ISubscriber
	{
		public LabelLocalization Name;
		public LabelLocalization CategoryLabel;
		public LabelLocalization TierLabel;
		public ItemStarsPlate Stars;
		public Transform BaseIconParent;
		public Transform WeaponIconParent;
		public LabelLocalization PowerLabel;
		public LabelLocalization PowerTitleLabel;
		public Color PowerColor;
		public Color UpgradedPowerColor;
		public LabelLocalization UpgradeTitleLabel;
		
		public Transform LockLine;

		public UpgradeParameterPlate[] Parameters;
		public UpgradeInfoPlate UpgradeInfoPlate;
		public BaseTierUpgradePlate BaseTierUpgradePlate;
		/// <summary>
		/// One-shot override: when set, the next buy press calls it instead of buying and then
		/// clears it.
		/// </summary>
		public Action BuyButtonOverrideHandler;

		/// <summary>
		/// Plate X is XOffset + XStep * level, so level 2 sits at 149 + 2 * 256 = 661; Y is YOffset
		/// plus the matching parameter row's local y.
		/// </summary>
		public float XOffset = 149;
		public float XPadding = -15;
		public float XStep = 256;
		public float YOffset = -66;

		private IUpgradableParameterInfoProvider _infoProvider;
		/// <summary>
		/// 0 means no level is locked; otherwise it is the first level that current purchases do
		/// not unlock, set by UpdateLockPlate.
		/// </summary>
		private int _firstLockedLevel;
		/// <summary>
		/// Highest level among the current tier's upgrades, set by InitParameters; the lock line
		/// shows only if this level is locked.
		/// </summary>
		private int _maxLevel;
		private UpgradesIcon _icon;
		/// <summary>
		/// Holds only the lock line's animations whose id is "change", collected in Awake.
		/// </summary>
		private UIAnimationList _lockLineAnimations = new UIAnimationList(8);
		private Transform IconParent;
		/// <summary>
		/// Lets a repeated click on the same plate be ignored; reset when the selection becomes
		/// null.
		/// </summary>
		private TreeNodePlate _lastClickedPlate;

		/// <summary>
		/// Parameters whose rows are initialized in short form by InitParameters.
		/// </summary>
		private List<UpgradeType> _shortViewIds = new List<UpgradeType>(){UpgradeType.base_parameter_player_health, UpgradeType.weapon_parameter_damage, UpgradeType.weapon_parameter_damage_per_charge};
		
		public IUpgradableParameterInfoProvider infoProvider { get { return _infoProvider; } private set { _infoProvider = value; }}

		public UpgradesScreen() : base()
		{
		}

        #region TreeNodesScreen implementation

        public string GetUpgradeableItemId()
        {
            return infoProvider.Id;
        }

	    public TreeNodePlate GetPlateForUpgradeId(string upgradeId)
	    {
	        // Returns null when no plate has that id.
	        return _plates.Find(plate => plate.Ref.id == upgradeId);
        }

		public List<TreeNodePlate> GetPlatesForParameter(UpgradeType parameter_type)
		{
			return _plates.FindAll(plate => (plate.Ref as UpgradeRef).parameter_id == parameter_type);
		}

        #endregion

		public void Init(IUpgradableParameterInfoProvider provider)
		{
            // Paired with the clear call in OnDeactivate.
            Calculator.SetWUS_USGUID();
			
			infoProvider = provider;
			// The icon parent must be chosen before InitItemIcon, because the loading coroutine
			// places the icon under it.
			SetIconParent();
			InitItemIcon();
			PowerTitleLabel.nonLocalizedText = infoProvider.GetPowerName();
			UpgradeTitleLabel.nonLocalizedText = infoProvider.GetUpgradeScreenName();
			UpdateTopPlate();
			UpgradeInfoPlate.Init(this);
			UpdateLockPlate();
			// Parameter rows are set up before Populate, because GetParameterY positions plates by
			// matching row types.
			InitParameters();
			Populate();
			ScrollView.ResetPosition();
			// Needs both _firstLockedLevel from UpdateLockPlate and _maxLevel from InitParameters,
			// so it runs after them.
			UpdateParametersLock();
			// Null list: the appear animations play, but nothing waits for them here.
			PlayPlatesAppearAnimations(null);
			AutoselectNextItem();
			GameMessenger.Get<MessageWatchdogItemExpired>().Subscribe(this);
		}

		public void Buy(UpgradeRef upgrade, StoreItemRef item, CountableItemType currency, long price, bool withConversion)
		{
			// Captured before the purchase so the completion callback can detect a tier change.
			int tierBefore = infoProvider.UpgradeTier;
			
			ProceedBuy(upgrade, item, currency, price, withConversion, () => {
				UpdateLockPlate();
				UpdatePlates();
                // Reapplies the current selection so the parameter, power and buy panels reflect
                // the plate's new state.
                SetSelection(GetSelection());
				UpdateParametersLock();
				BaseTierUpgradePlate.Refresh();
				UIButtonSound.PlaySound(UIButtonSound.ButtonSound.Buy);
				GameMessenger.Get<MessageItemBought>().Send(item.id, CountableItem.id(currency));
				int tierAfter = infoProvider.UpgradeTier;
				if(tierAfter != tierBefore)
				{
					StartCoroutine(TierChangeReorganization());
				}
				Env.supplyCollector.UpdateBaseDescriptor();
				TreeNodePlate selection = GetSelection();
				// If nothing is selected or the bought plate is now earned, a new plate is picked
				// after one second, unless the player selects something during the wait.
				if(selection == null || selection.State == TreeNodePlateState.EARNED)
				{
					StartCoroutine(AutoselectNextItem(1.0f));
				}
			});
		}

		public void ResetSelection()
		{
            SetSelection(null);
        }

		/// <summary>
		/// Resolves the expired item id to an upgrade, first as a weapon watchdog upgrade and
		/// otherwise through a store item lookup. For a base upgrade on a base screen, the upgrade
		/// is added to the descriptor before the refresh. The refresh matches Buy's, without the
		/// sound, the bought message or autoselection.
		/// </summary>
		public void OnWatchdogItemExpired(string itemId)
		{
            UpgradeRef upgradeRef = null;

			EntityRef weaponOrBaseRef = null;
			if (Env.play.TryReadWatchdogItemAsWeaponUpgrade(itemId, out weaponOrBaseRef, out upgradeRef) == false)
			{
				StoreItemRef storeItemRef = ((IReference)Env.play.reference).Find<StoreItemRef>(itemId);
				if (storeItemRef != null)
				{
					upgradeRef = storeItemRef.item as UpgradeRef;
				}
			}
			
			if (upgradeRef != null)
			{
				int tierBefore = infoProvider.UpgradeTier;
				if (upgradeRef is BaseUpgradeRef && infoProvider is BaseDescriptor)
				{
					(infoProvider as BaseDescriptor).AddUpgrade(upgradeRef as BaseUpgradeRef);
				}
				UpdateLockPlate();
				UpdatePlates();
                SetSelection(GetSelection());
                UpdateParametersLock();
				BaseTierUpgradePlate.Refresh();
				if(infoProvider.UpgradeTier != tierBefore)
				{
					StartCoroutine(TierChangeReorganization());
				}
			}
		}
		
		public void OnBuyButtonPressed(CountableItemType currency, long price)
		{
			if (BuyButtonOverrideHandler != null)
			{
				BuyButtonOverrideHandler();
				BuyButtonOverrideHandler = null;
				return;
			}

			UpgradeRef upgrade = GetSelection().Ref as UpgradeRef;
			StoreItemRef storeItem = infoProvider.GetStoreItemForUpgrade(upgrade);
			
			// For hard-currency payment of a pending watchdog item, the price becomes the
			// conversion of its remaining seconds; with 90.7 seconds left the cast passes 90 to
			// GetConvertedTimeToHCPrice.
			if (currency == CountableItemType.hc && infoProvider.GetWatchdogItem(storeItem, upgrade) != null)
			{
				var watchdogItem = infoProvider.GetWatchdogItem(storeItem, upgrade);
				price = Env.play.rules.GetConvertedTimeToHCPrice((int)(watchdogItem.ExpirationTime - Env.serverTime.UtcNow).TotalSeconds);
			}

			// The purchase callback forwards to Buy with the captured upgrade, so the screen
			// refreshes after the provider finishes.
			Env.play.TryToBuy(upgrade, infoProvider.Ref as EntityRef, storeItem, currency, price, true, (i, c, p, w) => Buy(upgrade, i, c, p, w));
		}

		public override void OnPlateClicked(TreeNodePlate plate)
		{
			if (_lastClickedPlate == plate)
			{
				return;
			}
			_lastClickedPlate = plate;

			// Plates that are too far ahead clear the selection but still show their info, without
			// a store item.
			if (plate.State == TreeNodePlateState.TOO_FAR)
			{
				ResetSelection();
				UpgradeInfoPlate.ShowItemInfo(null, plate as UpgradeNodePlate, infoProvider);
			}
			else
			{
				SetSelection(plate);
			}
		}

        /// <summary>
        /// Recomputes every selection-dependent panel. With no selection, the icon highlights the
        /// base tier parameter. A plate counts as available when it can be bought or already has a
        /// watchdog item, and only then do the rows and power label preview its gain.
        /// </summary>
        protected override void OnSelectionChanged(TreeNodePlate selectedPlate)
        {
            UpgradeRef upgradeRef = null;
            bool available = false;
            StoreItemRef storeItem = null;
            var selectedParameter = UpgradeType.base_parameter_tier;
            if (selectedPlate != null)
            {
                upgradeRef = selectedPlate.Ref as UpgradeRef;
                storeItem = infoProvider.GetStoreItemForUpgrade(upgradeRef);
                available = (selectedPlate.State == TreeNodePlateState.AVAILABLE || infoProvider.GetWatchdogItem(storeItem, upgradeRef) != null);
                selectedParameter = upgradeRef.parameter_id;
            }
            else
            {
                _lastClickedPlate = null;
            }

            UpdateParameters(upgradeRef, available);
            UpdatePower(available ? upgradeRef : null);
            UpdateBuyButtons(storeItem, selectedPlate);

            if (_icon != null)
            {
                _icon.Select(infoProvider.GetUpgradeParameterShortName(selectedParameter));
            }
        }

	    protected override bool IsRefEarned(string id)
	    {
	        // A pending watchdog item counts as earned, just like a completed purchase.
	        return Env.play.rules.IsUpgradePurchaised(infoProvider.Id, id) || infoProvider.GetWatchdogItem(id) != null;
	    }

		protected override bool IsRefLocked(string id)
		{
			return Env.play.rules.IsUpgradeLocked(infoProvider.Id, id);
		}

		protected override List<TreeNodeRef> GetRefs()
		{
			// Only upgrades of the provider's current tier make up the tree.
			return _infoProvider.GetRefs().Where(u => u.tier == _infoProvider.UpgradeTier).Cast<TreeNodeRef>().ToList();
		}

		protected override List<TreeNodeRef> GetRootNodeRefs()
		{
            // Level 0 upgrades are the tree roots.
            return GetRefs().FindAll(node => (node as UpgradeRef).level == 0);
        }

		protected override Vector3 GetNodeCoords(TreeNodeRef nodeRef)
		{
			var upgradeRef = nodeRef as UpgradeRef;
			return new Vector3(GetLevelX(upgradeRef.level), GetParameterY(upgradeRef.parameter_id), 0);
		}
		
		protected override void Populate()
		{
			BaseTierUpgradePlate.Init(this);
			base.Populate();
		}

		/// <summary>
		/// Returns null for upgrades of another tier and for the base tier upgrade, which goes to
		/// BaseTierUpgradePlate instead of the tree. Every other plate is positioned, initialized
		/// and added to _plates.
		/// </summary>
		protected override TreeNodePlate CreatePlate(TreeNodeRef nodeRef)
		{
			UpgradeRef upgradeRef = nodeRef as UpgradeRef;
			if (infoProvider.UpgradeTier != upgradeRef.tier)
			{
				return null;
			}
			if (upgradeRef is BaseUpgradeRef &&
				(upgradeRef as BaseUpgradeRef).parameter_id == UpgradeType.base_parameter_tier)
			{
				BaseTierUpgradePlate.Init(this, upgradeRef);
				return null;
			}
			var plate = CreatePlate(upgradeRef.level, upgradeRef.parameter_id);
			plate.Init(this, nodeRef);
			_plates.Add(plate);
			return plate;
		}

		protected override void DestroyPlate(TreeNodePlate plate)
		{
			plate.Remove();
		}
        
        protected override void OnDeactivate()
        {
            Calculator.ClearWUS_USGUID();
			GameMessenger.Get<MessageWatchdogItemExpired>().Unsubscribe(this);
			ClearAll();
		}

		public override string TopPanelTitle { get { return _infoProvider.GetUpgradeScreenTitle(); } }
		public override BottomBoard.Category BottomBoardCategory { get { return _infoProvider.BottomBoardCategory; } }
		public override bool IsCached() { return true; }
		/// <summary>
		/// Gives "baseUpgrade" or "weaponUpgrade", depending on the provider's type, or just
		/// "Upgrade" before Init.
		/// </summary>
		public override string GetScreenName() { return (_infoProvider == null ? string.Empty : _infoProvider is BaseDescriptor ? "base" : "weapon") + "Upgrade";}
		public override bool HasBackButton { get { return true; } }

		private void Awake()
		{
			_lockLineAnimations.PopulateFrom(LockLine.gameObject, true, a => a.id == "change");
		}
		
		protected void ProceedBuy(UpgradeRef upgrade, StoreItemRef item, CountableItemType currency, long price, bool withConversion, Action finishBuyProcedure)
		{
			_infoProvider.Buy(upgrade, item, currency, price, withConversion, finishBuyProcedure);
		}

		/// <summary>
		/// Hides every row and records the highest level of the current tier. It then gives each
		/// row, in order, one distinct non-hidden parameter in the order the upgrades first list
		/// it. With 3 parameters and 5 rows, rows 0 to 2 are shown and rows 3 and 4 stay hidden;
		/// parameters beyond the row count get no row.
		/// </summary>
		private void InitParameters()
		{
			_maxLevel = 0;
			Array.ForEach(Parameters, p => p.gameObject.SetActive(false));
			
			List<UpgradeRef> upgrades = _infoProvider.GetRefs().FindAll(u => u.tier == _infoProvider.UpgradeTier);
			upgrades.ForEach(u => {
				if (u.level > _maxLevel)
				{
					 _maxLevel = u.level;
				}
			});

            List<UpgradeType> parametersPresents = upgrades.Where(u => !Env.play.IsUpgradeHidden(u)).Select(u => u.parameter_id).Distinct().ToList();
            for (int i = 0; i < Parameters.Length; i++)
			{
				if (parametersPresents.Count > 0)
				{
					var upgradeParameterPlate = Parameters[i];
					upgradeParameterPlate.gameObject.SetActive(true);

					
					var paramIndex = parametersPresents.First();
					int shortIndex = _shortViewIds.FindIndex(item => item == paramIndex);

					upgradeParameterPlate.Init(_infoProvider, paramIndex, shortIndex != -1);
					parametersPresents.RemoveAt(0);
				}
				else
				{
					break;
				}
			}
		}

		/// <summary>
		/// Only visible rows change: the selected parameter's row previews the upgrade value, or 0
		/// when the plate is not available, and the other rows are unselected.
		/// </summary>
		private void UpdateParameters(UpgradeRef upgradeRef, bool available)
		{
			Array.ForEach(Parameters, p =>
			{
				if (p.gameObject.activeSelf)
				{
					if (upgradeRef != null && p.Type == upgradeRef.parameter_id)
					{
						p.Select(available ? upgradeRef.parameter_value : 0);
					}
					else
					{
						p.Unselect();
					}
				  
					p.UpdateValue();
				}
			});
		}

		private void UpdatePower(UpgradeRef upgradeRef)
		{
			long basePower = Env.play.GetPower(_infoProvider);
			if (upgradeRef != null)
			{
				long upgradePower = _infoProvider.GetAdditionalUpgradePower(upgradeRef);
				// Puts the base power in PowerColor, then "+" and the upgrade's extra power in
				// UpgradedPowerColor.
				PowerLabel.nonLocalizedText = string.Format("{3}{0}{2}+{1}", UIUtil.ToShortString(basePower), UIUtil.ToShortString(upgradePower), UIUtil.ToNGUIString(UpgradedPowerColor), UIUtil.ToNGUIString(PowerColor));
			}
			else
			{
				PowerLabel.nonLocalizedText = string.Format("{1}{0}", 
				                                            UIUtil.ToShortString(basePower),
				                                            UIUtil.ToNGUIString(PowerColor));
			}
			// The blink and title fade play only when the quality setting allows UI animations.
			if(Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
			{
				var blinkAnimation = UIAnimationPresets.SetupPresetSmallBlink(PowerLabel.gameObject.AddMissingComponent<UIAnimationShaderDistortionTextureLabel>());
				blinkAnimation.ForcePlay();
				
				var fadingAnimation = PowerTitleLabel.gameObject.AddMissingComponent<UIAnimationAlpha>();
				fadingAnimation.Setup(1.0f, 0.7f, 0.0f, 0.25f, EasingType.Linear);
				fadingAnimation.SetLoopParameters(true, false);
				fadingAnimation.ForcePlay();
			}
		}

		private void UpdateBuyButtons(StoreItemRef storeItem, TreeNodePlate selectedPlate)
		{
			if (storeItem != null)
			{
				var upgradePlate = selectedPlate as UpgradeNodePlate;
				UpgradeInfoPlate.ShowItemInfo(storeItem, upgradePlate, _infoProvider);
			}
			else
			{
				UpgradeInfoPlate.Hide();
			}
		}

		private void UpdateTopPlate()
		{
			Name.nonLocalizedText = _infoProvider.GetLocalizedName();
			CategoryLabel.nonLocalizedText = _infoProvider.GetCategoryName();
			TierLabel.nonLocalizedText = _infoProvider.GetTierName();
			Stars.SetCount(_infoProvider.Tier);
		}

		/// <summary>
		/// UpgradeCounts[i] is compared against the number of purchased upgrades, and the first
		/// entry above it gives _firstLockedLevel = i + 1. With counts [0, 3, 6] and 4 purchases,
		/// entry 2 exceeds 4, so levels from 3 up are locked. If no entry exceeds the count,
		/// nothing is locked.
		/// </summary>
		private void UpdateLockPlate()
		{
			string id = _infoProvider.Id;
			int tier = _infoProvider.UpgradeTier;
			int purchasedUpgradesCount = Env.play.rules.GetUpgradesNumber(id);
            UpgradeRequirementsRef upgrades = _infoProvider.GetUpgradeRequirementsForCurrentTier();
			_firstLockedLevel = 0;
			for (int i = 0; i < upgrades.UpgradeCounts.Count; i++)
			{
		        int upgradesCount = upgrades.UpgradeCounts[i];
		        if (upgradesCount > purchasedUpgradesCount)
		        {
		            _firstLockedLevel = i + 1;
		            break;
		        }
		    }
		}

		private void InitItemIcon()
		{
			// Stopping by name first means a reload restarts the coroutine instead of running a
			// second copy.
			StopCoroutine("IconLoadingCoroutine");
			StartCoroutine("IconLoadingCoroutine");
		}

		/// <summary>
		/// Replaces the current icon. When asset bundles are in use and the item's pack is not up
		/// to date, a loading indicator is shown and the coroutine polls each frame until the load
		/// callback fires. An empty icon path leaves no icon.
		/// </summary>
		private IEnumerator IconLoadingCoroutine()
		{
			if (_icon != null)
			{
				Destroy(_icon.gameObject);
			}

			string packId = null;
			if (_infoProvider.Ref is IPackRef)
			{
				packId = (_infoProvider.Ref as IPackRef).pack_id;
			}
			
			bool wasLoading = false;
			if(Env.props.UseAssetBundles && !string.IsNullOrEmpty(packId))
			{
				var status = Env.dlc.dlc.GetPackStatus(packId);
				if (status != DLC.AssetBundlePack.Status.UpToDate)
				{
					GameObject loadingIndicator = Utils.LoadAndInstantiate("GUI/Common/Prefabs/LoadingIndicator");
					Utils.PlaceUnderAndApplyLayer(loadingIndicator, IconParent);
					loadingIndicator.transform.SetLocalScale(0.4f);
					wasLoading = true;
					bool loaded = false;
					Env.dlc.dlc.Load(packId, () => { loaded = true; });
					while(!loaded)
					{
						yield return new WaitForEndOfFrame();
	  
					}
					Destroy(loadingIndicator);
				}
			}

			string path = _infoProvider.GetUpgradeIconPath();
			if (string.IsNullOrEmpty(path) == false)
			{
				_icon = Utils.LoadAndInstantiate(path).GetComponent<UpgradesIcon>();
				Utils.PlaceUnder(_icon.gameObject, IconParent);
				_icon.CorrectTransform();
				if(Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
				{
					IconParent.gameObject.AddComponent<UIAnimationAlphaPanel>().Setup(0, 1, 0, 0.5f, EasingType.Linear).Play();
				}
				
				_infoProvider.ModifyUpgradeIcon(_icon.gameObject);
			}
			
			if(wasLoading)
			{
				// If a pack had to be loaded, autoselection runs again once the icon is ready.
				AutoselectNextItem();
			}
		}

		private void SetIconParent()
		{
			if (_infoProvider is BaseDescriptor)
			{
				IconParent = BaseIconParent;
				BaseIconParent.gameObject.SetActive(true);
				WeaponIconParent.gameObject.SetActive(false);
			}
			else
			{
				IconParent = WeaponIconParent;
				BaseIconParent.gameObject.SetActive(false);
				WeaponIconParent.gameObject.SetActive(true);
			}
		}

		private UpgradeNodePlate CreatePlate(int level, UpgradeType parameter_type)
		{
			var go = UpgradeNodePlate.Create();
			Utils.PlaceUnder(go.gameObject, this.NodesParent);
			go.transform.localPosition = new Vector3(GetLevelX(level), GetParameterY(parameter_type));
			var scrollView = go.GetComponent<UIDragScrollView>();
			scrollView.scrollView = this.ScrollView;
			return go;
		}

		/// <summary>
		/// The line shows only if the item's highest level is locked. It slides to the new lock
		/// position in 0.4 seconds, but only if it is more than one unit away.
		/// </summary>
		private void UpdateParametersLock()
		{
			LockLine.gameObject.SetActive(false);
			LockLine.gameObject.SetActive(IsLevelLocked(_maxLevel));
			
			_lockLineAnimations.Stop();
			
			float x = GetLockX();
			if (Mathf.Abs(LockLine.localPosition.x - x) > 1)
			{
				var move =_lockLineAnimations.Find(a => a is UIAnimationMoveAbsolute) as UIAnimationMoveAbsolute;
				move.Setup(LockLine.localPosition, new Vector2(x, LockLine.localPosition.y), 0.4f, 0.4f, EasingType.CircularOut);
				_lockLineAnimations.Play();
			}
		}
		
		private TreeNodePlate GetSelection()
		{
			return _plates.Find(plate => plate.Selected);
		}

		private int GetMaxParameterUpgrade(UpgradeType parameter_type)
		{
			// Returns -1 when no plate has that parameter.
			int max_level = -1;
			foreach (TreeNodePlate plate in _plates)
			{
				UpgradeRef upgrade = plate.Ref as UpgradeRef;
				if (upgrade.parameter_id == parameter_type &&
					upgrade.level > max_level)
				   		max_level = upgrade.level;
			}
			return max_level;
		}

		private bool IsLevelLocked(int level)
		{
			// With _firstLockedLevel 3, levels 3 and up are locked; with 0, none are.
			return _firstLockedLevel > 0 && level >= _firstLockedLevel;
		}

		private float GetLockX()
		{
			// Places the line between the last unlocked level and the first locked one: for level
			// 3, 149 - 15 + 256 * 2 + 128 = 774, between X 661 and 917.
			return XOffset + XPadding + XStep * (_firstLockedLevel - 1) + XStep / 2.0f;
		}

		private float GetLevelX(int level)
		{
			return XOffset + XStep * level;
		}

		protected float GetParameterY(UpgradeType type)
		{
			foreach (UpgradeParameterPlate plate in Parameters)
			{
				if (plate.Type == type)
				{
					return YOffset + plate.transform.localPosition.y;
				}
			}
			// Gives 0 when no row has that parameter type.
			return 0;
		}
		
		/// <summary>
		/// Shrinks all current plates with a 0.01 second stagger and waits, then rebuilds the tree
		/// for the new tier. It resets the scroll view, reloads the icon and top labels, grows the
		/// new plates and waits for them before autoselecting. With UI animations off, the plates
		/// are rebuilt without the shrink.
		/// </summary>
		private IEnumerator TierChangeReorganization()
		{
			WaitForEndOfFrame wait = new WaitForEndOfFrame();
			UIAnimationList appearsAnimations = new UIAnimationList(64);
			
			// first part: sudden plates disappearance
			if(Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
			{
				float delay = 0;
				foreach (TreeNodePlate plate in _plates)
				{
					var animation = plate.gameObject.AddMissingComponent<UIAnimationScaleAbsolute>().Setup(1, 0.001f, delay, 0.3f, EasingType.CircularOut).ForcePlay();
					animation.destroyOnFinish = true;
					appearsAnimations.Add(animation);
					delay += 0.01f;
				}  
				
				while(appearsAnimations.IsPlaying())
				{
					yield return wait;
				}
			}
			appearsAnimations.Clear();
			Populate();
			ScrollView.ResetPosition();
			InitItemIcon();
			UpdateTopPlate();
			
			// second part: smooth plates appearance
			PlayPlatesAppearAnimations(appearsAnimations);
			while(appearsAnimations.IsPlaying())
			{
				yield return wait;
			}
			AutoselectNextItem();
		}

		/// <summary>
		/// Plates grow in _plates order, each starting 0.02 seconds after the previous one. When a
		/// list is given, the animations are added to it so the caller can wait for them.
		/// </summary>
		private void PlayPlatesAppearAnimations(UIAnimationList anims)
		{
			if(Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
			{
				float delay = 0;
				foreach (TreeNodePlate plate in _plates)
				{
					var animation = plate.gameObject.AddMissingComponent<UIAnimationScaleAbsolute>().Setup(0.001f, 1, delay, 0.3f, EasingType.CircularOut).SetSkipFrame(2).ForcePlay();
					animation.destroyOnFinish = true;
					if (anims != null)
					{
						anims.Add(animation);
					}
					delay += 0.02f;
				}	
			}
		}
		
		private void AutoselectNextItem()
		{
			if (TutorialProps.SkipAutoselectUpgrade)
				return;
			
			StartCoroutine(AutoselectNextItem(0));
		}
		
		/// <summary>
		/// If the selection changed during the delay, the player's choice is kept. Otherwise it
		/// picks the available plate with the lowest level, and within that level the highest row.
		/// The key is level * 100000 - y: at level 1, y 100 gives 99900 and wins over y -66, which
		/// gives 100066. When no plate is available, the selection is cleared.
		/// </summary>
		private IEnumerator AutoselectNextItem(float delay)
		{
			TreeNodePlate wasSelected = GetSelection();
			yield return new WaitForSeconds(delay);
			if (GetSelection() != wasSelected)
			{
				yield break;
			}
			var nextPlate = _plates.Where(p => p.State == TreeNodePlateState.AVAILABLE).OrderBy(p => (p.Ref as UpgradeRef).level * 100000 - p.transform.localPosition.y).FirstOrDefault();
			SetSelection(nextPlate);
			
		}
	}
}
