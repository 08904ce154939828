/*
 * Static store and endless-mode helpers that read game data through Env.play on every call and
 * keep no state of their own. Two checks tell whether a store item belongs to endless mode
 * (including early-unlock skins) and whether it can drop in PvP duels. The remaining methods find
 * the endless mission of the player's current chapter and switch to the campaign screen focused on
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using System;

namespace Zenmetor.ContractKiller3
{
    public class StoreUtils
    {
        #region Core logic
        /// <summary>
        /// Returns false when there is no endless mode. Otherwise it returns true for an
        /// early-unlock skin while early unlock is active, or for any item listed in the mode's
        /// rewards or, when present, its chase-item rewards. Items are matched by item.item.id.
        /// </summary>
        public static bool IsItemInEndlessMode(StoreItemRef item, DateTime now)
        {
            var endless = endlessModeRules.GetModeRef();
            if (endless == null)
            {
                return false;
            }

            if (endlessModeRules.IsEarlyUnlockActive(now) && endlessModeRules.consts.unlockSkins.Contains(item.item.id))
            {
                return true;
            }

            foreach (var r in endless.rewards)
            {
                foreach (var i in r.storeItems)
                {
                    if (i == item.item.id)
                    {
                        return true;
                    }
                }
            }

            if (endless.chaseItems != null)
            {
                foreach (var r in endless.chaseItems.rewards)
                {
                    foreach (var i in r.storeItems)
                    {
                        if (i == item.item.id)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A null list falls back to the duel drop table; items are matched by store item id.
        /// </summary>
        public static bool IsDroppedInPVP(StoreItemRef item, IEnumerable<DropRef> possibleDrops)
        {
            if (possibleDrops == null)
            {
                possibleDrops = play.GetPossibleDropForDuel();
            }

            foreach (var d in possibleDrops)
            {
                if (d.storeItem.item.id == item.item.id)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Convenience redirects
        private static IClientRuntimeReference reference
        {
            get
            {
                return play.reference;
            }
        }

        private static Services.Play play
        {
            get
            {
                return Env.play;
            }
        }

        private static EndlessModeRules endlessModeRules
        {
            get
            {
                return play.rules.GetEndlessModeRules();
            }
        }
        #endregion

        /// <summary>
        /// Orders chapters by ascending order and picks the first that is neither hidden nor
        /// completed, falling back to the last one. Last throws on an empty sequence, so at least
        /// one chapter must exist.
        /// </summary>
        private static ChapterRef GetCurrentChapter()
        {
            var chapters = Env.play.reference.GetAll<ChapterRef>()
                .OrderBy(c => c.order)
                .ToList();

            var chapter = chapters
                .FirstOrDefault(c => !c.hidden && !Env.play.IsChapterCompleted(c));

            return chapter ?? chapters.Last();
        }

        /// <summary>
        /// Collects endless missions of the current chapter whose parent mission is completed, and
        /// returns the first one or null.
        /// </summary>
        public static MissionRef GetEndlessMissionFromChapter()
        {
            var chapter = GetCurrentChapter();

            var missions = Env.play.reference.GetAll<MissionRef>()
                .Where(m =>
                    m.chapter_id == chapter.id
                    && m.mission_type == MissionType.endless
                    && Env.play.rules.IsMissionCompleted(m.parent))
                .ToList();

            return missions.Count > 0 ? missions[0] : null;
        }

        /// <summary>
        /// A null mission is ignored, so the result of GetEndlessMissionFromChapter can be passed
        /// straight in. Otherwise it switches to the campaign screen with an init callback that
        /// selects the mission's chapter, then asks for the mission to be selected after
        /// reorganization.
        /// </summary>
        public static void RedirectToEndless(MissionRef mission)
        {
            if (mission == null)
            {
                return;
            }

            ScreensManager.Instance.SwitchTo<PVECampaignScreen>(screen =>
            {
                (screen as PVECampaignScreen).Init(c =>
                {
                    c.ChapterSelectionPanel.Select(mission.chapter_ref);
                });
                (screen as PVECampaignScreen).SelectMissionAfterReorganization(mission);
            });
        }
    }
}
