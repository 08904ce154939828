using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// The clan's XP on the contribution screen: the level, the progress towards the next level,
    /// and on top of it the XP the selected contribution would add. The bar sits in a scroll view
    /// that runs along all the clan levels.
    /// </summary>
    public class ClanXPBar : MonoBehaviour
    {
        public LabelLocalization levelLabel;
        public LabelLocalization xpLabel;
        public UIProgressBar currentBar;
        public UIProgressBar additionalBar;
        public UIScrollView scrollView;

        private long _additionalXp;

        public void Init()
        {
            _additionalXp = 0;
            UpdateCurrentValues();
        }

        /// <summary>
        /// Reads the clan's XP again, for example after a contribution.
        /// </summary>
        public void UpdateCurrentValues()
        {
            ClanRules rules = Env.clan.rules;
            if (!rules.IsInClan())
            {
                levelLabel.nonLocalizedText = string.Empty;
                xpLabel.nonLocalizedText = string.Empty;
                currentBar.value = 0f;
                additionalBar.value = 0f;
                return;
            }

            long xp = rules.GetClanXP();
            ClanLevelRef level = rules.FindClanLevelByXp(xp);
            ClanLevelRef next = GetNextLevel(level);
            levelLabel.nonLocalizedText = level != null ? level.level.ToString() : "0";

            string text = next != null ? xp + " / " + next.xp_req : xp.ToString();
            if (_additionalXp > 0)
            {
                text += " (+" + _additionalXp + ")";
            }
            xpLabel.nonLocalizedText = text;

            currentBar.value = GetProgress(level, next, xp);
            // Beyond the next level the bar is simply full.
            additionalBar.value = GetProgress(level, next, xp + _additionalXp);
        }

        /// <summary>
        /// Shows the XP the selected contribution adds, on top of the clan's XP.
        /// </summary>
        public void SetAdditionalXp(long additionalXp)
        {
            _additionalXp = additionalXp > 0 ? additionalXp : 0;
            UpdateCurrentValues();
        }

        /// <summary>
        /// Scrolls along the levels so that the clan's level is in view: the first level at the
        /// start, the top level at the end.
        /// </summary>
        public void ScrollToCurrentLevel()
        {
            if (scrollView == null || !Env.clan.rules.IsInClan())
            {
                return;
            }
            int maxLevel = Env.clan.rules.GetMaxLevelRef().level;
            int level = Env.clan.rules.GetClanLevel();
            float amount = maxLevel > 1 ? Mathf.Clamp01((level - 1) / (float)(maxLevel - 1)) : 0f;
            scrollView.SetDragAmount(amount, 0f, false);
        }

        private static ClanLevelRef GetNextLevel(ClanLevelRef level)
        {
            if (level == null)
            {
                return null;
            }
            ClanLevelRef next;
            Dictionary<int, ClanLevelRef> levels = Env.clan.rules.GetClanLevelRefs();
            return levels.TryGetValue(level.level + 1, out next) ? next : null;
        }

        /// <summary>
        /// The share of the way from the level's XP to the next level's, e.g. 150 XP between 100 and
        /// 300 gives 0.25. Full at the top level.
        /// </summary>
        private static float GetProgress(ClanLevelRef level, ClanLevelRef next, long xp)
        {
            if (next == null)
            {
                return 1f;
            }
            long from = level != null ? level.xp_req : 0;
            if (next.xp_req <= from)
            {
                return 1f;
            }
            return Mathf.Clamp01((xp - from) / (float)(next.xp_req - from));
        }
    }
}
