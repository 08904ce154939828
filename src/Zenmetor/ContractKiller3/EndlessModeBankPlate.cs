/*
 * Shows one endless-mode unlock pack. Init stores the IAP reference and purchase callback, sets
 * the price, places the pack icon, and fills the weapon slots with stars and power for the
 * strongest weapon. Purchase hands the IAP to the callback when the network is reachable,
 * otherwise shows an error, and then presses the scene's close button.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.IAP;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Plugins.AAds.IAPs;
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3
{
	public class EndlessModeBankPlate : MonoBehaviour
	{
		public LabelLocalization priceLabel;
		public Transform iconPlate;
		public Transform[] weaponPlates;
		public ItemStarsPlate starsPlate;
		public LabelLocalization powerLabel;

		private IAPRef _iapRef;
		private Action<IAPRef> _onPurchasePressed;

		public void Init(IIAPProduct product, IAPRef iapRef, Action<IAPRef> onPurchasePressed, string iconPath, List<StoreItemRef> weaponRefs)
		{
			_iapRef = iapRef;
			_onPurchasePressed = onPurchasePressed;
			priceLabel.nonLocalizedText = GetPriceOfIAP(iapRef);

			GameObject iconGO = Utils.LoadAndInstantiate(iconPath);
			Utils.PlaceUnderAndApplyLayer(iconGO, iconPlate);

			// Weapon icons are set only when the prefab has at least two weapon slots and the pack
			// lists any weapons.
			if (weaponPlates != null && weaponPlates.Length > 1 && weaponRefs != null && weaponRefs.Count > 0)
			{
				InitWeaponIcons(weaponRefs);
			}
		}

		public void Purchase()
		{
			if (AJavaTools.Internet.GetNetworkReachability() == NetworkReachability.NotReachable)
			{
				ADebug.Log("DDD: Not reachable");
				StandardDialog.CreateOK(Strings.GetParticularString(
					"Dialog caption for network error",
					                         "NETWORK ERROR"),
				                         Strings.GetParticularString("Dialog message for network error",
					                           "NETWORK ERROR HAS OCCURRED. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN"),
				                         null);
			}
			else
			{
				_onPurchasePressed(_iapRef);
			}
			// Runs whether or not the purchase started, so the dialog also closes after the
			// network error.
			UIButton uiButton = GameObject.Find("CloseButton").GetComponent<UIButton>();
			EventDelegate.Execute(uiButton.onClick);
		}
		
		public string GetPriceOfIAP(IAPRef iapRef)
		{
			string result = null;
			Dictionary<string, string> itemsPrices = Env.iaps.ItemsRecieved;
			itemsPrices.TryGetValue(iapRef.product_id.ToLower(), out result);
			if (result != null)
			{
				Debug.Log("DDD: item.price");
				return result;
			}
			else
			{
				Debug.Log("DDD: default.price");
				return "$" + iapRef.Get_default_price();
			}
		}

		/// <summary>
		/// Fills slots up to the shorter of the slot and weapon lists and tracks the strictly
		/// strongest WeaponRef. With powers 120, 300, 300 the index is 1 and the label shows
		/// ToShortString(300). Items that are not weapons give no power, and if none qualify, the
		/// stars and power label are left unchanged.
		/// </summary>
		private void InitWeaponIcons(List<StoreItemRef> weaponRefs)
		{
			long max_power = 0;
			int maxPowerIndex = -1;
			for (int i = 0; i < weaponPlates.Length; i++)
			{
				if (i < weaponRefs.Count)
				{
					StoreItemRef weaponRef = weaponRefs[i];
					WeaponRef sir = weaponRef.item as WeaponRef;
					if (sir != null && max_power < sir.power)
					{
						max_power = sir.power;
						maxPowerIndex = i;
					}
					var icon = weaponPlates[i].GetComponent<StoreItemIcon>();
					UIUtil.InitItemIconWithStoreItem(icon, weaponRef);
				}
			}

			if (maxPowerIndex >= 0 && starsPlate != null)
			{
				starsPlate.SetCount(weaponRefs[maxPowerIndex]);
				powerLabel.nonLocalizedText = UIUtil.ToShortString(max_power);
			}
		}
	}
}
