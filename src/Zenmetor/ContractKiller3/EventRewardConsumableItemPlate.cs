/*
 * Plate that shows one reward item from its store-item id: an icon scaled by ItemScale, name and
 * amount labels, one of four frames, and an optional tint. Init looks up the store item and fills
 * league items and all other items differently. It then picks the frame and applies the tint.
 * Subclasses override Init and reuse the protected steps. InitIcon also records the store item for
 * the details tap when a weapon info collider is assigned.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class EventRewardConsumableItemPlate : UIElement
	{
		public StoreItemIcon	Icon;
		public LabelLocalization Name;
		public LabelLocalization Amount;
		
		public GameObject LargeGrand;
		public GameObject LargeRegular;
		public GameObject SmallGrand;
		public GameObject SmallRegular;

        public float ItemScale = 1.0f;

        /// <summary>
        /// Widgets tinted by InitDecorationsColor. When this is null, every colour is left
        /// unchanged.
        /// </summary>
        public System.Collections.Generic.List<UIWidget> ColoredObject = null;
        public Collider                 weaponInfoCollider;
        
        /// <summary>
        /// Set by InitButton only when a weapon info collider is assigned. OnDetailsTapped does
        /// nothing while it is null.
        /// </summary>
        private StoreItemRef            _storeItem;

		// ------------------------------------------------------------------------
		public virtual void Init(string id, bool single, bool grand, Color? color)
		{
			StoreItemRef	storeItem	= Env.play.reference.Get<StoreItemRef>(id);
			EntityRef		item		= storeItem.item;

			if (item is PVPEventLeagueRef)
			{
				InitPVPEventLeagueItem(storeItem, item as PVPEventLeagueRef);
			}
			else
			{
				InitConsumable(storeItem, item);
			}

			InitSpecific(single, grand);
			InitDecorationsColor(color);
		}

        // ------------------------------------------------------------------------
        protected void InitDecorationsColor(Color? color)
        {
            if (color != null && ColoredObject != null)
            {
                Color c = (Color)color;
                foreach (UIWidget uiw in ColoredObject)
                {
                    // c is reused, so each widget takes the tint's RGB with its own alpha. For
                    // example, tint (1,0,0,1) on a widget with alpha 0.5 gives (1,0,0,0.5).
                    c.a = uiw.color.a; // opacity save!
                    uiw.color = c;
                }
            }
        }

        //------------------------------------------------------------------------
        protected void InitIcon(StoreItemRef storeItem)
        {
            UIUtil.InitItemIconWithStoreItem(Icon, storeItem);
            // With ItemScale 1 the prefab size is kept; 0.8 shrinks the icon to 80 percent.
            Icon.transform.localScale = Vector3.one * ItemScale;
            InitButton(storeItem);
        }

		// ------------------------------------------------------------------------
		protected void InitConsumable(StoreItemRef storeItem, EntityRef item)
		{
		    InitIcon(storeItem);

			if(Name != null)
			{
			    string Lid = storeItem.Get_lid();
			    string ConsumableName = Strings.GetString(Lid);
                Name.nonLocalizedText = ConsumableName;
			}
			
			if(Amount != null)
			{
                ArmorRef armor = item as ArmorRef;
			    if (armor != null)
			    {
			        // The damage reduction fraction is scaled to a percentage, so 0.25 is
			        // formatted as 25.
			        Amount.nonLocalizedText = Strings.GetParticularStringFormat("Cyan", "LID_ARMOR_DAMAGE", armor.damage_reduction * 100.0f);
				}
                else if (item is CurrencyRef)
                {
                    // Currencies use the short form. Other items show the full amount with group
                    // separators from the current culture, for example 12345 as 12,345 in English.
                    Amount.nonLocalizedText = "X " + UIUtil.ToShortString(storeItem.amount);
                }
                else
			    {
				    Amount.nonLocalizedText = "X " + storeItem.amount.ToString("n0");
			    }
			}
		}

        // ------------------------------------------------------------------------
        protected void InitPVPEventLeagueItem(StoreItemRef storeItem, PVPEventLeagueRef item)
        {
            InitIcon(storeItem);

            if (Name != null)
            {
                // League items have no name line; their own text goes into the amount label
                // instead.
                Name.nonLocalizedText = string.Empty;
            }

            if (Amount != null)
            {
                Amount.nonLocalizedText = Strings.GetString(item.lid);
            }
        }
		
		// ------------------------------------------------------------------------
		protected void InitSpecific(bool single, bool grand)
		{
			// At most one frame is active: single and grand give LargeGrand, single only gives
			// LargeRegular, grand only gives SmallGrand, and neither gives SmallRegular.
			// Unassigned frames are skipped.
			if(LargeGrand != null) 
				LargeGrand.SetActive(single && grand);
			
			if(LargeRegular != null)
				LargeRegular.SetActive(single && !grand);
			
			if(SmallGrand != null)
				SmallGrand.SetActive(!single && grand);
			
			if(SmallRegular != null)
				SmallRegular.SetActive(!single && !grand);
		}

        // ------------------------------------------------------------------------
        public void OnDetailsTapped()
        {
            if (_storeItem == null)
            {
                return;
            }

            // The second argument tells the dialog whether the item itself is a player weapon.
            VIPEventWeaponDetailsDialog.Create(_storeItem, _storeItem.item is PlayerWeaponRef);
        }

        // ------------------------------------------------------------------------
        private void InitButton(StoreItemRef storeItem)
        {
            // Cleared first so a reused plate does not keep the previous item.
            _storeItem = null;

            if (weaponInfoCollider != null)
            {
                PlayerWeaponRef weaponRef = Env.play.GetRelatedWeapon(storeItem);
                // Taps are enabled only when a related weapon is found, but the store item is
                // recorded whenever the collider is assigned.
                weaponInfoCollider.enabled = weaponRef != null;
                _storeItem = storeItem;                
            }
        }
	}
}
