/*
 * Explains a mission locked by its weapon requirement. Init compares the maximum power of the
 * equipped weapon of the required type with the mission's required power. If that maximum is
 * enough, it shows the upgrade layout. Otherwise, or when no weapon of that type is equipped, it
 * shows the purchase layout and picks a recommended store item. The click handlers switch screens
 * using the category and recommended item that Init saved.
 */
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CampaignScreenSidePanelWeaponLock: CampaignScreenSidePanel
	{
		private const string PREFAB_PATH = "GUI/Menu/Prefabs/Map/CampaignScreenSidePanelWeaponLock";

		public GameObject TitlePlateInsufficient;
		public GameObject TitlePlatePurchase;
		public LabelLocalization TitlePlatePurchaseText;

		public LabelLocalization RecommendedItemName;
		public StoreItemIcon RecommendedItemIcon;
		public Transform WeaponCanBeUpgradedOffset;
		public Transform WeaponCantBeUpgradedOffset;

		public GameObject UpgradeWontHelpLabel;

		public GameObject MaxPowerPlate;
		public LabelLocalization MaxPowerLabel;
		public LabelLocalization CurrentPowerLabel;
		public LabelLocalization RequiredPowerLabel;

		public UISprite LineLeft;
		public UISprite LineRight;

		public UIWidget Background;

		public GameObject StoreButton;
		public GameObject UpgradeButton;

		GameObject _weaponIcon;
		WeaponType _type;
		CategoryRef _category;
		StoreItemRef _recommendedItem;


		public static CampaignScreenSidePanel Create(PVECampaignScreen parentScreen)
		{
			return CampaignScreenSidePanel.Create(parentScreen, PREFAB_PATH);
		}


		public override Vector2 GetSize()
		{
			return Background.localSize;
		}


		public override void Init(MissionRef mission, bool cheat)
		{
			base.Init(mission, cheat);

			_type = mission.weapon_required;
			
			PlayerWeaponRef weaponRef = Env.play.rules.GetEquippedWeaponByType(_type);
			// With no weapon of the type equipped, power is 0 and maxPower -1, which is below any
			// requirement of zero or more, so the purchase layout follows.
			bool needToConsiderWeaponRef = weaponRef != null;
			PlayerWeaponDescriptor playerWeapon = needToConsiderWeaponRef ? Env.player.GetWeapon(weaponRef.id) : null;
			long power = needToConsiderWeaponRef ? Env.play.GetPower(playerWeapon) : 0;
			long maxPower = needToConsiderWeaponRef ? Env.play.GetMaxWeaponPower(weaponRef) : -1;
			
			// Uses the maximum, not the current power. E.g. current 300, max 500, required 400
			// gives the upgrade layout, while max 350 gives the purchase layout.
			bool isPowerSufficientCosideringMissionCriterias = maxPower >= mission.weapon_power_required;

			string weaponTypeName = Strings.GetString(Env.play.GetWeaponTypeLid(_type));

			_category = Env.play.GetStoreCategoryForWeaponType(_type);
			_recommendedItem = null;
			if (!isPowerSufficientCosideringMissionCriterias)
			{
				// The first store item, in store order, that is not craft-only, belongs to the
				// weapon type's category, is a weapon, and has base or maximum power meeting the
				// requirement.
				var query = Env.play.GetOrderedStoreItemsInStore(
					i => i.visibilityType != StoreItemVisibilityType.ONLY_IN_CRAFT &&
					     i.Get_category_id() == _category.id &&
					     (i.item as PlayerWeaponRef) != null &&
					     ((i.item as PlayerWeaponRef).power >= mission.weapon_power_required
					      || Env.play.GetMaxWeaponPower(i.item as PlayerWeaponRef) >= mission.weapon_power_required)
				);
				_recommendedItem = query.FirstOrDefault();
			}

			TitlePlatePurchase.gameObject.SetActive(!isPowerSufficientCosideringMissionCriterias);
			if (TitlePlatePurchase.gameObject.activeSelf)
			{
				// With an equipped weapon the text asks for a stronger one; without one it names
				// the weapon type.
				TitlePlatePurchaseText.nonLocalizedText = needToConsiderWeaponRef ? Strings.GetString("LID_PURCHASE_A_STRONGER_WEAPON") : Strings.GetStringFormat("LID_PURCHASE_WEAPON_OF_TYPE", weaponTypeName);
			}

			TitlePlateInsufficient.gameObject.SetActive(isPowerSufficientCosideringMissionCriterias);
			UpgradeButton.gameObject.SetActive(isPowerSufficientCosideringMissionCriterias);
			StoreButton.gameObject.SetActive(!isPowerSufficientCosideringMissionCriterias);

			if (weaponRef != null)
			{
				UIUtil.InitItemIconWithStoreItem(RecommendedItemIcon, Env.play.GetStoreItemFor(weaponRef));
			}
			else
			{
				RecommendedItemIcon.Init(Env.play.GetWeaponTypeIconPath(_type));
			}

			// In the purchase layout the icon moves to the other offset and is dimmed to alpha
			// 0.72.
			RecommendedItemIcon.transform.position = !isPowerSufficientCosideringMissionCriterias ? WeaponCantBeUpgradedOffset.position : WeaponCanBeUpgradedOffset.position;
			RecommendedItemIcon.GetComponent<UIWidget>().alpha = !isPowerSufficientCosideringMissionCriterias ? 0.72f : 1.0f;

			RecommendedItemName.nonLocalizedText = needToConsiderWeaponRef ? Strings.GetString(weaponRef.lid) : weaponTypeName;

			// This label and the max-power plate appear only in the purchase layout with a weapon
			// equipped.
			UpgradeWontHelpLabel.gameObject.SetActive(isPowerSufficientCosideringMissionCriterias ? false : needToConsiderWeaponRef);

			MaxPowerPlate.gameObject.SetActive(isPowerSufficientCosideringMissionCriterias ? false : needToConsiderWeaponRef);
			if (MaxPowerLabel.gameObject.activeSelf)
			{
				MaxPowerLabel.nonLocalizedText = Strings.GetStringFormat("LID_MAX_POWER_DIGIT", UIUtil.ToShortString(maxPower));
			}

			CurrentPowerLabel.nonLocalizedText = UIUtil.ToShortString(power);
			RequiredPowerLabel.nonLocalizedText = UIUtil.ToShortString(mission.weapon_power_required);
			ScreensManager.Instance.BottomBoard.SetPlayButtonLock(true);
		}


		public void OnUpgradeClicked()
		{
			// The equipped weapon is looked up again when the screen switch runs, not taken from
			// Init.
			ScreensManager.Instance.SwitchTo<UpgradesScreen>(
				s =>
				{
					string id = Env.play.rules.GetEquippedWeaponByType(_mission.weapon_required).id;
					(s as UpgradesScreen).Init(Env.player.GetWeapon(id));
				});
		}


		public void OnStoreClicked()
		{
			// Without a category, the store click does nothing.
			if (_category == null)
			{
				return;
			}

			// The first callback sets the store's default category. The second selects the
			// recommended item after the store updates, when Init found one.
			ScreensManager.Instance.SwitchTo<StoreScreen>(s =>
			{
				StoreScreen.SetupAsDefault(_category.id);
			},
			s =>
			{
				if (_recommendedItem != null)
				{
					(s as StoreScreen).SelectAfterUpdate(_recommendedItem.item.id);
				}
			});
		}
	}
}
