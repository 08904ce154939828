/*
 * Reads a player's inventory against the reference data to work out power, base tier and
 * parameters, player level, and upgrade tree parents. Power is an item's base power plus its
 * stored upgrades, which GetUpgradesRef turns into reference entries; the clan state converter
 * uses the weapon, base and drone power helpers. Base parameters start from a per-tier initial
 * value, to which upgrade values are added.
 */
using System.Collections.Generic;
using System.Linq;

using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.Model
{
    public static class InventoryUtils
    {
        /// <summary>
        /// Looks up each upgrade id in allUpgrades with Find and keeps one result per entry; a null
        /// map gives an empty list.
        /// </summary>
        public static List<T> GetUpgradesRef<T>( IReference reference,  UpgradesData allUpgrades )
                where T : UpgradeRef
        {
            List<T> upgrades = new List<T>();
            if ( allUpgrades != null )
            {
                foreach ( KeyValuePair<UpgradeType, string> current in allUpgrades )
                {
                    T upgradeRef = reference.Find< T >( current.Value );
                    upgrades.Add( upgradeRef );
                }
            }
            return upgrades;
        }

        public static WeaponUpgradeRef GetWeaponUpgradeParent( WeaponUpgradeRef upgradeRef )
        {
            // Returns the first parent that upgrades the same parameter, or null when none does.
            foreach ( TreeNodeRef parentRef in upgradeRef.Parents )
            {
                WeaponUpgradeRef weaponRef = parentRef as WeaponUpgradeRef;
                if ( weaponRef.parameter_id == upgradeRef.parameter_id )
                {
                    return weaponRef;
                }
            }
            return null;
        }

        public static BaseUpgradeRef GetBaseUpgradeParent( this BaseUpgradeRef upgradeRef )
        {
            // Like the weapon form, but when a direct parent is the tier upgrade, it also searches
            // that tier node's own parents, one level further up. Example: a node X2 whose parent
            // is a tier node whose parent is X1, with the same parameter as X2, returns X1.
            foreach ( TreeNodeRef parentRef in upgradeRef.Parents )
            {
                BaseUpgradeRef weaponRef = parentRef as BaseUpgradeRef;
                if ( weaponRef.parameter_id == upgradeRef.parameter_id )
                {
                    return weaponRef;
                }
                if ( weaponRef.parameter_id == UpgradeType.base_parameter_tier )
                {
                    foreach ( TreeNodeRef tierRef in parentRef.Parents )
                    {
                        BaseUpgradeRef weaponRef1 = tierRef as BaseUpgradeRef;
                        if ( weaponRef1.parameter_id == upgradeRef.parameter_id )
                        {
                            return weaponRef1;
                        }
                    }
                }
            }
            return null;
        }

        public static RoomWaveSet.RoomSetType GetBaseType( IReference reference, InventoryData inventoryData )
        {
            BaseRoomSetRef roomSetRef = reference.Get< BaseRoomSetRef >( inventoryData.GetBaseRoomSet() );
            return roomSetRef.GetMissionRoomSetType();
        }

        public static List<PlayerWeaponRef> GetListWeaponsOfType( IReference reference, InventoryData inventoryData, WeaponType wType )
        {
            List<PlayerWeaponRef> weaponsOfType = new List<PlayerWeaponRef>();
            // Keeps only owned weapons whose type equals wType, in inventory order.
            foreach ( string weaponId in inventoryData.GetAllWeapons() )
            {
                PlayerWeaponRef weaponRef = reference.Get< PlayerWeaponRef >( weaponId );
                if ( weaponRef.Get_type() == wType )
                {
                    weaponsOfType.Add( weaponRef );
                }
            }
            return weaponsOfType;
        }

        public static long GetWeaponAttackPower( IReference reference, InventoryData inventoryData )
        {
            // Attack power is the strongest equipped weapon, not a sum: weapons worth 120 and 90
            // give 120, and no equipped weapon gives 0.
            long power = 0;
            foreach ( string weaponId in inventoryData.GetEquippedWeaponIds() )
            {
                var WeaponRef = reference.Get< PlayerWeaponRef >( weaponId );
                long weaponPower = GetPower< PlayerWeaponRef >( reference, WeaponRef, inventoryData );
                if ( weaponPower > power )
                {
                    power = weaponPower;
                }
            }
            return power;
        }

        public static UpgradesData GetBaseUpgrades( InventoryData inventoryData )
        {
            // Base upgrades are stored under the equipped base unit set's id.
            return inventoryData.GetUpgrades( inventoryData.GetEquippedBaseUnitSet() );
        }

        public static long GetBasePower( IReference reference, InventoryData inventoryData )
        {
            // Power of the equipped base unit set with its upgrades, using the same GetPower rules
            // as weapons.
            var baseRef = reference.Get< BaseUnitSetRef >( inventoryData.GetEquippedBaseUnitSet() );
            return GetPower< BaseUnitSetRef >( reference, baseRef, inventoryData );
        }

        public static long GetPower< T >( IReference reference, T iPowerRef, InventoryData inventoryData ) where T : EntityRef, IPowerRef
        {
            return GetPower< T >( reference, iPowerRef.id, iPowerRef, inventoryData );
        }

        public static long GetPower< T >( IReference reference, string id, T iPowerRef, InventoryData inventoryData ) where T : IPowerRef
        {
            // Starts from the entry's own power and adds upgrades only when the inventory holds
            // the item; a null entry gives 0.
            long power = 0;
            if ( iPowerRef != null )
            {
                power = iPowerRef.power;
                if ( inventoryData.HasItem( id ) )
                {
                    UpgradesData upgrades = inventoryData.GetUpgrades( id );
                    foreach ( UpgradeRef upgradeRef in GetUpgradesRef< UpgradeRef >( reference, upgrades ) )
                    {
                        // An upgrade for this very item adds its own power. Any other upgrade adds
                        // the weapon's upgradePowerByLevel value for its level, and adds nothing
                        // for a non-weapon. Example: a weapon with power 100, one own upgrade of
                        // power 20, and one other upgrade at level 2 with upgradePowerByLevel[2] =
                        // 15 gives 135.
                        if ( upgradeRef.upgradable_item_id == id )
                        {
                            power += upgradeRef.power;
                        }
                        else if ( iPowerRef is PlayerWeaponRef )
                        {
                            power += ( iPowerRef as PlayerWeaponRef ).upgradePowerByLevel[ upgradeRef.level ];
                        }
                    }
                }
            }
            return power;
        }

        public static long GetCurrentSupportDronePower( IReference reference, InventoryData inventoryData )
        {
            return GetSupportDronePower( reference, inventoryData.GetSupportDrone() );
        }
        public static long GetSupportDronePower(IReference reference, SupportDroneData64 droneData)
        {
            // An empty or null Id is an empty slot and gives 0 without touching the reference.
            if (string.IsNullOrEmpty(droneData.Id))
            {
                return 0;
            }
            SupportDroneRef droneRef = reference.Get<SupportDroneRef>(droneData.Id);
            // The level is the highest one reached for the drone's Xp; below every level it is
            // null, and the power is 0.
            SupportDroneLevelRef levelRef = GetUpgradableLevelForXP<SupportDroneLevelRef>(droneRef, droneData.Xp, reference);
            return (levelRef != null) ? levelRef.power : 0;
        }
        public static T GetUpgradableLevelForXP< T >( EntityRef item, long xp, IReference reference )
            where T : EntityRef, IUpgradableLevelRef
        {
            // Among levels of this item only, picks the one with the largest xp_req not above xp,
            // keeping the first on equal xp_req. Example: xp_req 0, 100 and 250 with xp 180 give
            // the 100 level.
            T chosen = null;
            foreach ( T levelRef in reference.GetAll< T >() )
            {
                if ( levelRef.item_id != item.id )
                {
                    continue;
                }
                if ( levelRef.xp_req <= xp )
                    if ( chosen == null || levelRef.xp_req > chosen.xp_req )
                    {
                        chosen = levelRef;
                    }
            }
            return chosen;
        }

        public static LevelData SetLevelByExp( int experience, IReference reference )
        {
            // Walks levels in GetAllSorted order, remembering the last level reached and stopping
            // at the first one not reached.
            List< PlayerLevelRef > playerLevels = PlayerLevelRef.GetAllSorted( reference );
            int nextLevelIndex = 0;
            int trueNextLevelIndex = 0;
            foreach ( PlayerLevelRef playerLevelRef in playerLevels )
            {
                if ( playerLevelRef.level_experience <= experience )
                {
                    nextLevelIndex = playerLevelRef.level_index;
                }
                else
                {
                    trueNextLevelIndex = playerLevelRef.level_index;
                    break;
                }
            }
            int percentToNextLevel = 0;
            // At or past the last level, trueNextLevelIndex stays 0 and progress is 0.
            if ( trueNextLevelIndex > 0 )
            {
                // Positions are level_index - 1, so the list must hold levels 1, 2, 3... in that
                // order. The result is progress to the next level in billionths, plus one, not a
                // percent. Example: levels at 0, 100 and 300 experience with 150 experience give
                // level 2 and (150 - 100) * 1000000000 / (300 - 100) + 1 = 250000001.
                long exp = experience - playerLevels[ nextLevelIndex - 1 ].level_experience;
                exp = exp * 1000000000 / ( playerLevels[ trueNextLevelIndex - 1 ].level_experience -
                                           playerLevels[ nextLevelIndex - 1 ].level_experience );
                percentToNextLevel = ( int )( exp + 1 );
            }
            return new LevelData( nextLevelIndex, percentToNextLevel );
        }

        public static PlayerWeaponRef GetMaxTierCloseRangeWeapon( IReference reference, InventoryData inventory )
        {
            List< string > weapons = inventory.GetAllWeapons();
            List< PlayerWeaponRef > weaponRefs = reference.GetAll< PlayerWeaponRef >();
            PlayerWeaponRef oldWeaponRef = null;

            for ( int j = 0; j < weaponRefs.Count; j++ )
            {
                PlayerWeaponRef weaponRef = weaponRefs[ j ];
                // Only Heavy and Assault weapons count.
                if ( !( weaponRef.Get_type() == WeaponType.Heavy ) && !( weaponRef.Get_type() == WeaponType.Assault ) )
                {
                    continue;
                }

                if ( weapons.Contains( weaponRef.id ) )
                {
                    // A weapon replaces the current pick only when it has strictly more stars, so
                    // on equal stars the one earlier in the reference list stays; with no owned
                    // Heavy or Assault weapon, the result is null.
                    oldWeaponRef = oldWeaponRef != null && !( weaponRef.stars > oldWeaponRef.stars ) ? oldWeaponRef : weaponRef;
                }
            }
            return oldWeaponRef;
        }

        public static int GetBaseTier( IReference reference, InventoryData inventory )
        {
            return GetBaseTier(reference, inventory.GetUpgrades(inventory.GetEquippedBaseUnitSet()));
        }

        public static int GetBaseTier(IReference reference, UpgradesData baseUpgrades)
        {
            // Tier starts at 1 and adds the tier upgrade's parameter_value: a value of 2 gives
            // tier 3, and no tier upgrade leaves tier 1.
            int baseTier = 1;
            string id;
            if (baseUpgrades.TryGetValue(UpgradeType.base_parameter_tier, out id))
            {
                BaseUpgradeRef baseTierUpgradeRef = reference.Get<BaseUpgradeRef>(id);
                baseTier += (int)baseTierUpgradeRef.parameter_value;
            }
            return baseTier;
        }
        public static double GetBaseParameter( IReference reference, UpgradeType parameter_type, int tier, UpgradesData baseUpgrades )
        {
            // Initial value for the tier, plus the value of the upgrade stored for this same
            // parameter type, if any.
            double initialParameterValue = GetInitialValue( reference, tier, parameter_type );
            string upgradeId;
            if ( baseUpgrades.TryGetValue( parameter_type, out upgradeId ) )
            {
                BaseUpgradeRef currentUpgradeRef = reference.Get< BaseUpgradeRef >( upgradeId );
                initialParameterValue += currentUpgradeRef.parameter_value;
            }
            return initialParameterValue;
        }

        public static double GetEconomyBaseParameter( IReference reference, UpgradeType parameter_type, int tier, UpgradesData baseUpgrades )
        {
            double initialParameterValue = GetInitialValue( reference, tier, parameter_type );
            string economyUpgradeUG;
            // Here the single economy upgrade carries many parameters, and every entry matching
            // parameter_type is added, so two matches of 0.5 and 0.25 add 0.75.
            if ( baseUpgrades.TryGetValue( UpgradeType.base_parameter_economy, out economyUpgradeUG ) )
            {
                BaseUpgradeRef currentUpgradeRef = reference.Get< BaseUpgradeRef >( economyUpgradeUG );
                foreach ( var parameter in currentUpgradeRef.upgradeParameters )
                {
                    if ( parameter.a_parameter_id == parameter_type )
                    {
                        initialParameterValue += parameter.a_parameter_value;
                    }
                }
            }
            return initialParameterValue;
        }

        private static double GetInitialValue( IReference reference, int tier, UpgradeType parameter_type )
        {
            // Needs a BaseInitialParameterRef for the parameter type, since Enumerable.First
            // throws when none matches.
            BaseInitialParameterRef parameterRef = reference.GetAll< BaseInitialParameterRef >().First( p => p.parameter_id == parameter_type );
            double initialParameterValue = 0;
            if ( parameterRef != null )
            {
                initialParameterValue += parameterRef.GetValueForTier( tier );
            }
            return initialParameterValue;
        }
    }
}
