/*
 * Plate for a single craft part: it instantiates the part's icon prefab under Icon and shows
 * either how many of the part the player owns or how many are needed. The needed count is colored
 * red or green by comparing it with the owned count in the inventory. The plate does not opt into
 * caching.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CraftPartPlate : UIElement
    {
        /// <summary>
        /// Hex color strings passed to UIUtil.ToNGUIColor for the needed count: red when the player
        /// owns too few parts, green when they own enough.
        /// </summary>
        private const string CountColorRed = "fe0303";
        private const string CountColorGreen = "02fe5e";

        public Transform Icon;

        public LabelLocalization CountLabel;

        private CraftPartRef _part;

        public static CraftPartPlate Create()
        {
            return Create<CraftPartPlate>("GUI/Menu/Prefabs/Store/CraftPartPlate");
        }

        public override bool IsCached()
        {
            return false;
        }

        public void Init(CraftPartRef part)
        {
            // Shows the owned count in white, with no needed number.
            Init(part, 0, false);
        }

        public void Init(CraftPartRef part, int needed, bool showNeeded = true)
        {
            _part = part;
            // The previous icon is removed first, so re-initializing a cached or reused plate does
            // not stack icons.
            Icon.DestroyChildren();
            var iconGo = Utils.LoadAndInstantiate(part.icon_path);
            Utils.PlaceUnder(iconGo, Icon);
            var localizationComponent = iconGo.GetComponentInChildren<LabelLocalization>();
            if (localizationComponent != null)
            {
                localizationComponent.nonLocalizedText = Zenmetor.Localization.Strings.GetString(part.lid_part_category);
                localizationComponent.fontProvider = ScreensManager.Instance.FontProvider;
                // An empty locale argument makes the label apply the category text and font that
                // were just set.
                localizationComponent.HandleLocaleChanged(string.Empty);
            }
            var count = Env.play.rules.gameState.Inventory.GetCountableItemCount(part.id);
            if (showNeeded)
            {
                CountLabel.nonLocalizedText = needed.ToString();
                // For example, owning 3 parts with 5 needed shows "5" in red; owning 5 or more
                // shows it in green.
                CountLabel.label.color = UIUtil.ToNGUIColor(count < needed ? CountColorRed : CountColorGreen);
            }
            else
            {
                CountLabel.nonLocalizedText = count.ToString();
                CountLabel.label.color = Color.white;
            }
        }
    }
}
