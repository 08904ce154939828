namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// The clans screen: tab pages (the "Main/Tabs" tabs) for the player's clan and its war
    /// season. Opening it shows the pending clan war announcements, as the landing screens do.
    /// </summary>
    public class ClansScreen : PageScreen
    {
        public override string TopPanelTitle
        {
            get { return "LID_CLANS_SCREEN_TITLE"; }
        }

        public override BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.None; }
        }

        public override string GetScreenName()
        {
            return _pageName + "ClansScreen";
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            TabControl.SelectItem(TabControl.InitiallySelectedItem, true, true);
            Env.clan.TryToShowClanSeasonStart();
            Env.clan.TryToShowClanWarTrophiesReward();
        }
    }
}
