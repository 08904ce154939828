/*
 * Store category plate for clan maps, locked for players outside a clan. OnActivate sets the lock
 * from clan membership, wires the visual's click to SwitchToStore and shows the badge.
 * SwitchToStore opens the store on this category and, once the screen has updated, selects the map
 * the clan has equipped.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(CategoryPlateVisual))]
    public class ClanCategoryPlate : CategoryPlate
    {
        public GameObject normalIconGO;
        public GameObject lockedIconGO;

        public override void OnActivate()
        {
            // Membership is read on every activation, so joining or leaving a clan shows up the
            // next time the plate activates.
            SetLocked(!Env.clan.rules.IsInClan());

            _visual.Init(SwitchToStore, SupportDrone ? "LID_SUPPORT_DRONE" : Category.lid);
            RefreshBadge();
            _visual.PlayAppearAnimation();
        }

        public override void SetLocked(bool locked)
        {
            base.SetLocked(locked);
            // The icons follow _locked as it stands after base.SetLocked, so one icon is shown and
            // the other hidden.
            normalIconGO.SetActive(!_locked);
            lockedIconGO.SetActive(_locked);
        }

        protected override void SwitchToStore()
        {
            if (_locked)
                return;

            // Preselect the equipped map among the maps the clan already owns
            var inventory = Env.clan.rules.state.clanInventory;
            // Keeps the store items that pass this category's custom filter and that the clan
            // inventory holds as base maps.
            List<StoreItemRef> baseMaps = Env.play.GetStoreItemsInStore(si => Env.play.GetCustomCategoryFilter(Category.id)(si) && inventory.HasBaseMap(si.item.id)).ToList();

            // Null when no owned map has the equipped map's id; the store then opens without a
            // preselection.
            StoreItemRef bestChoice = baseMaps.Count <= 0 ? null : baseMaps.Find(si => inventory.GetEquippedBaseMap() == si.item.id);

            ScreensManager.Instance.SwitchTo<StoreScreen>(
                s => StoreScreen.SetupAsDefault(Category.id),
                false,
                false,
                true,
                s =>
                {
                    if (bestChoice != null)
                    {
                        (s as StoreScreen).SelectAfterUpdate(bestChoice.item.id);
                        // Clearing the captured choice turns any later run of this callback into a
                        // no-op, so the selection is applied at most once.
                        bestChoice = null;
                    }
                });
        }
    }
}
