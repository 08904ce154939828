using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Overview of a clan picked by name from the clan leaderboards or the clan search: its name,
    /// level and member count. Only the player's own clan is known here; for other clans the
    /// figures show as "***", as the player profile does for unavailable data.
    /// </summary>
    public class ClanOverviewDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = @"GUI/Menu/Prefabs/ClanOverviewDialog";
        private const string UNAVAILABLE = "***";

        public LabelLocalization ClanName;
        public LabelLocalization ClanLevel;
        public LabelLocalization MembersCount;

        /// <summary>
        /// Null when the dialog's prefab is missing.
        /// </summary>
        public static ClanOverviewDialog Create(string clanName)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as ClanOverviewDialog;
            if (dialog == null)
            {
                return null;
            }

            dialog.ClanName.nonLocalizedText = clanName;
            bool ownClan = Env.clan.rules.IsInClan() && Env.clan.rules.GetClanName() == clanName;
            dialog.ClanLevel.nonLocalizedText = ownClan ? Env.clan.rules.GetClanLevel().ToString() : UNAVAILABLE;
            dialog.MembersCount.nonLocalizedText = ownClan ? Env.clan.rules.GetClanState().members_count.ToString() : UNAVAILABLE;
            dialog.Init();
            return dialog;
        }

        public void OnCloseTapped()
        {
            Destroy();
        }
    }
}
