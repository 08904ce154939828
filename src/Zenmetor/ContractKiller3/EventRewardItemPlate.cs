/*
 * Reward plate that also handles weapons and early-unlock items. Init sorts the item into one of
 * four kinds (weapon, early unlock, league or consumable) and fills it. It then applies the base
 * frame and tint, and shows WeaponGroup for weapons and ItemGroup for everything else. When the
 * icon has a child, the overflow helper is pointed at that child and applied.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class EventRewardItemPlate : EventRewardConsumableItemPlate
	{
		// ------------------------------------------------------------------------
		public GameObject WeaponGroup;
		public LabelLocalization WeaponPower;
		public LabelLocalization WeaponInfo;
		public ItemStarsPlate StarsPlate;
		public GameObject ItemGroup;
	    public UIWidgetOverflow IconWidjetOverflow;

        //------------------------------------------------------------------------
        public override void Init(string id, bool single, bool grand, Color? color)
		{
			StoreItemRef	storeItem	= Env.play.reference.Get<StoreItemRef>(id);
			EntityRef item = storeItem.item;
			
			PlayerWeaponRef weaponRef = item as PlayerWeaponRef;
			bool weapon	= weaponRef != null;
			
			if (weapon)
			{
				InitWeapon(storeItem, weaponRef);
			}
			else if (item is EarlyUnlockItemRef)
			{
				InitEarlyUnlockItem(storeItem, item as EarlyUnlockItemRef);
			}
            else if (item is PVPEventLeagueRef)
			{
                InitPVPEventLeagueItem(storeItem, item as PVPEventLeagueRef);
			}
			else
			{
				InitConsumable(storeItem, item);
			}

			InitSpecific(single, grand);
			InitDecorationsColor(color);
			
			// Neither group is null-checked, unlike the labels, so every prefab using this class
			// must assign both.
			WeaponGroup.SetActive(weapon);
			ItemGroup.SetActive(!weapon);
		    
            // Skipped when the icon has no children or no overflow helper is assigned. Only the
            // first child is passed.
            if (Icon.transform.childCount > 0 && IconWidjetOverflow != null)
            {
                IconWidjetOverflow.FindWidget(Icon.transform.GetChild(0).gameObject);
                IconWidjetOverflow.Overflow();
            }
        }
		
		//------------------------------------------------------------------------
		private void InitWeapon(StoreItemRef storeItem, PlayerWeaponRef weapon)
		{
		    InitIcon(storeItem);
			
			if(WeaponInfo != null)
			{
			    string weaponName = Strings.GetString(weapon.lid);
				// The weapon type's display name comes from the type's LID, and both names are
				// formatted into one info line.
				string weaponType = Strings.GetString(Env.play.GetWeaponTypeLid(weapon.Get_type()));

                WeaponInfo.nonLocalizedText = Strings.GetStringFormat("LID_WEAPON_INFO", weaponName, weaponType);
			}
			
			if(WeaponPower != null)
			{
                // Power is shown in the short number form.
                WeaponPower.nonLocalizedText = Strings.GetStringFormat("LID_WEAPON_POWER_DIGIT", UIUtil.ToShortString(weapon.power));
			}

            if (StarsPlate != null)
		    {
                StarsPlate.SetCount(weapon);
		    }
		}
		
		//------------------------------------------------------------------------
		private void InitEarlyUnlockItem(StoreItemRef storeItem, EarlyUnlockItemRef item)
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
			    // The amount label shows the episode name of the item's chapter instead of a
			    // count.
			    ChapterRef ch = Env.play.reference.Find<ChapterRef>(item.chapter_id);
			    string		episodeLid = Strings.GetString(ch.lid_episode);

                Amount.nonLocalizedText = episodeLid;
			}
		}	
	}
}
