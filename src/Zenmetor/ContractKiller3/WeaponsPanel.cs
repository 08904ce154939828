/*
 * Lays out one plate for each of four weapon types and shows two of them per tab. Refresh rebuilds
 * every plate from the weapon lids supplied to Init. The first owned weapon of a type gets a full
 * WeaponPlate, and a type with no weapon gets a WeaponPlateEmpty. Refresh then reselects the last
 * chosen tab. Tab selection, routed through the TabControl subscribed in Awake, activates only the
 * plates of that tab's types. Awake must run before Refresh, since Refresh uses the TabControl
 * that Awake fetches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class WeaponsPanel : MonoBehaviour
    {
        /// <summary>
        /// Sniper and Energy plates sit at the left position and Assault and Heavy at the right, so
        /// each tab pairs one plate from each side.
        /// </summary>
        private static readonly List<WeaponType> DisplayedTypes = new List<WeaponType> { WeaponType.Assault, WeaponType.Sniper, WeaponType.Energy, WeaponType.Heavy };

        public GameObject WeaponPlatePrefab;
        public GameObject WeaponPlateEmptyPrefab;
        public Transform WeaponPositionLeft;
        public Transform WeaponPositionRight;

        private Func<List<string>> _getWeaponsListFunc = null;
        private Func<PlayerWeaponRef, long> _getWeaponPowerFunc = null;
        private List<BaseWeaponPlate> _weaponPlates = new List<BaseWeaponPlate>();
        private TabControl _tabControl;
        private TabButton _lastSelectedTabButton;

        #region Interface

        public void Init(Func<List<string>> getWeaponsList, Func<PlayerWeaponRef, long> getWeaponPower)
        {
            _getWeaponsListFunc = getWeaponsList;
            _getWeaponPowerFunc = getWeaponPower;
            Refresh();
        }

        public void Refresh()
        {
            // Without Init, or with a null list function passed to it, no weapons are found and
            // all four slots get empty plates.
            var weaponLids = _getWeaponsListFunc == null ? new List<string>() : _getWeaponsListFunc();
            
            // Instantiate a plate for every weapon type
            foreach (var type in DisplayedTypes)
            {
                // Remove existing plate (both types)
                var existingPlate = GetPlateForType(type);
                if (existingPlate != null)
                {
                    _weaponPlates.Remove(existingPlate);

                    existingPlate.gameObject.transform.parent = null;
                    DestroyImmediate(existingPlate.gameObject);
                }

                // Find first weapon of required type
                PlayerWeaponRef weapon = null;
                // Only the first lid whose weapon has the matching type is used; later weapons of
                // that type get no plate.
                foreach (var weaponLid in weaponLids)
                {
                    var w = Env.play.reference.Get<PlayerWeaponRef>(weaponLid);
                    if (w.Get_type() == type) 
                    {
                        weapon = w;
                        break;
                    }
                }

                // Instantiate new plate
                GameObject plateObj = null; 
                if (weapon != null)
                {
                    plateObj = Utils.Instantiate(WeaponPlatePrefab);
                    var plate = plateObj.GetComponent<WeaponPlate>();
                    plate.Init(weapon);  
                    if (_getWeaponPowerFunc != null)
                    {
                        // The supplied power function overrides the power that WeaponPlate.Init
                        // took from Env.play.
                        plate.UpdatePower(_getWeaponPowerFunc(weapon));
                    }
                    _weaponPlates.Add(plate);
                }
                else
                {
                    plateObj = Utils.Instantiate(WeaponPlateEmptyPrefab);
                    var plate = plateObj.GetComponent<WeaponPlateEmpty>();
                    plate.Init(type);
                    _weaponPlates.Add(plate);
                }

                // Placement depends on the type alone, so a slot stays in the same place whether
                // its plate is full or empty.
                Utils.PlaceUnderAndApplyLayer(plateObj, GetPositionForWeaponType(type));
            }

            // Init tabs
            _tabControl.SelectItem(_lastSelectedTabButton ?? _tabControl.Items.FirstOrDefault(), true, true);
        }

        public void Select(TabButton button)
        {
            _lastSelectedTabButton = button;
            
            // Only the exact name ButtonPrimary selects Sniper and Assault; every other button
            // name selects Energy and Heavy.
            var types = GetWeaponTypesForButton(button.gameObject.name);
            foreach (var type in DisplayedTypes)
            {
                var plate = GetPlateForType(type);
                // Select needs a plate for every displayed type, so it must follow a Refresh.
                plate.gameObject.SetActive(types.Contains(type));
            }
        }

        #endregion

        /// <summary>
        /// Linear search returning the first plate whose WeaponType matches, or null when none
        /// does.
        /// </summary>
        public BaseWeaponPlate GetPlateForType(WeaponType type)
        {
            foreach (var plate in _weaponPlates)
            {
                if (plate.WeaponType == type)
                {
                    return plate;
                }
            }
            return null;
        }

        #region Unity Lifecycle

        private void Awake()
        {
            _tabControl = GetComponent<TabControl>();
            // Subscribing in Awake lets TabControl selections drive Select.
            _tabControl.OnSelected += Select;
        }

        #endregion

        private Transform GetPositionForWeaponType(WeaponType type)
        {
            switch (type)
            {
                case WeaponType.Sniper:
                case WeaponType.Energy:
                    return WeaponPositionLeft;
                default:
                    return WeaponPositionRight;
            }
        }

        private List<WeaponType> GetWeaponTypesForButton(string buttonName)
        {
            switch (buttonName) 
            {
                case "ButtonPrimary":
                    return new List<WeaponType> { WeaponType.Sniper, WeaponType.Assault };
                default:
                    return new List<WeaponType> { WeaponType.Energy, WeaponType.Heavy };
            }
        }
    }
}
