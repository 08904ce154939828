/*
 * Shows one chapter's name, target status and badge in the selection strip. Init must store the
 * chapter before Refresh reads it. Refresh works out whether the chapter is unlocked and
 * completed, then sets the blocks, texts and colours from those two flags.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ChapterSelectionPlate : MonoBehaviour
    {
        public const string PREFAB_PATH = "GUI/Menu/Prefabs/Map/ChapterSelectionPlate";

        public LabelLocalization ChapterName;
        public LabelLocalization BossInfo;
        public GameObject FoundBlock;
        public GameObject NotFoundBlock;
        public GameObject CompletedBlock;
        public Color BossInfoColor;
        public GameObject Badge;
        public LabelLocalization BadgeLabel;

        public ChapterRef Chapter { get; private set; }

        public void Init(ChapterRef chapter)
        {
            Chapter = chapter;
        }

        public void Refresh()
        {
            // A chapter with no unlock mission is always available.
            var isAvailable = string.IsNullOrEmpty(Chapter.unlock_after_mission) || Env.play.rules.IsMissionCompleted(Chapter.unlock_after_mission);
            var isCompleted = Env.play.IsChapterCompleted(Chapter);
            // Exactly one of the three blocks is active: completed takes precedence, otherwise
            // found or not-found follows availability.
            CompletedBlock.SetActive(isCompleted);
            FoundBlock.SetActive(!isCompleted && isAvailable);
            NotFoundBlock.SetActive(!isCompleted && !isAvailable);

            ChapterName.nonLocalizedText = Strings.GetString(Chapter.lid_episode);
            BossInfo.nonLocalizedText = !isCompleted ? (isAvailable ? Strings.GetString("LID_TARGET_LOCATED") : Strings.GetString("LID_TARGET_NOT_FOUND")) : Strings.GetString("LID_NEUTRALIZED");

            Badge.SetActive(Env.play.IsWithBadge(Chapter));
            BadgeLabel.nonLocalizedText = Strings.GetString(Chapter.Get_lid_badge_text());

            BossInfo.GetComponent<UILabel>().color = !isAvailable ? Color.gray : BossInfoColor;
            // Unavailable chapters are greyed. Otherwise the name colour is parsed from the
            // chapter's name_color string.
            ChapterName.GetComponent<UILabel>().color = !isAvailable ? Color.gray : NGUIText.ParseColor(Chapter.name_color, 0);
        }
    }
}
