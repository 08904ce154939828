/*
 * Store panel for weapons flagged coming soon: activation clears the icon container, instantiates
 * the weapon's store prefab under it when bundle content is available, and sets the localized
 * name. Deactivation clears the icon again.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class StoreScreenContentComingSoon : StoreScreenContent
	{
		public Transform IconContainer;

		public LabelLocalization Name;

		public override bool IsForStoreItem(StoreItemRef storeItem)
		{
			// Non-weapon items never match, whatever their coming-soon flag.
			if (storeItem.item is PlayerWeaponRef)
			{
				return storeItem.Get_coming_soon();
			}
			return false;
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			IconContainer.DestroyChildren();
			if (IsBundleContentAvailable())
			{
				GameObject gameObject = Utils.LoadAndInstantiate((storeItem.item as PlayerWeaponRef).prefab_store);
				Utils.PlaceUnder(gameObject, IconContainer);
			}
			Name.nonLocalizedText = Env.play.GetLocalizedName(storeItem);
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			IconContainer.DestroyChildren();
		}

		protected override void Awake()
		{
			base.Awake();
		}
	}
}
