/*
 * Runs the clan contribution screen, whose tab pages are contribution pages, a currency page or
 * the daily-limit page. A ClanContributionPage reports the selected CXP through OnCXPChanged,
 * which previews it on the leveling bar and enables the buttons; Contribute shows a modal wait and
 * hands off to that page, and FinishContribution clears, refreshes, hides the wait and shows
 * success. Each daily-limit check either enables the tabs and selects one or disables them all and
 * shows DailyLimitPage. Message subscriptions exist only between OnActivate and OnDeactivate, and
 * the static handlers show the result dialogs.
 */
using System;
using System.Linq;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    public class ClanContributionScreen : PageScreen, Message.ISubscriber, MessageCountableAmountChanged.ISubscriber, MessageLocalWatchdogItemExpired.ISubscriber
    {
        #region Static methods

        /// <summary>
        /// Picks the message for the result code and shows an OK dialog whose close also hides the
        /// modal wait Contribute showed; a result code not listed creates no dialog.
        /// </summary>
        public static void HandleContributionError(ContributionResult.ResultType result)
        {
            var text = Strings.GetString("LID_CONTRIBUTION_ERROR"); 
            StandardDialog dialog = null;
            // The lambda captures the variable, not its current null value, so by the time the
            // dialog is closed it holds the dialog created below.
            Action closeAction = () =>
            {
                dialog.Hide();
                DialogWait.HideModal();
            };

            switch(result)
            {
                case ContributionResult.ResultType.ExceedsDailyLimit:
                    dialog = StandardDialog.CreateOK(text, Strings.GetString("LID_EXCEEDS_DAILY_LIMIT"), closeAction);
                    break;
                case ContributionResult.ResultType.MaximumLevelReached:
                    dialog = StandardDialog.CreateOK(text, Strings.GetString("LID_MAXIMUM_CLAN_LEVEL_REACHED"), closeAction);
                    break;
                case ContributionResult.ResultType.NoClan:
                    dialog = StandardDialog.CreateOK(text, Strings.GetString("LID_NO_CLAN"), closeAction);
                    break;
                case ContributionResult.ResultType.UnknownServerError:
                    dialog = StandardDialog.CreateOK(text, Strings.GetString("LID_UNKNOWN_ERROR"), closeAction);
                    break;
                case ContributionResult.ResultType.InsufficientResources:
                    dialog = StandardDialog.CreateOK(text, Strings.GetString("LID_INSUFFICIENT_RESOURCES"), closeAction);
                    break;
                case ContributionResult.ResultType.ZeroCXP:
                    dialog = StandardDialog.CreateOK(text, Strings.GetString("LID_ZERO_CXP_CONTRIBUTION"), closeAction);
                    break;
                case ContributionResult.ResultType.DroneWeaponIsEquipped:
                    dialog = StandardDialog.CreateOK(text, Strings.GetString("LID_CONTRIBUTION_DRONE_WEAPON_IS_EQUIPPED"), closeAction);
                    break;
            }
        }

        public static void HandleContributionSuccess()
        {
            var title = Strings.GetString("LID_CONTRIBUTION_SUCCESS_TITLE");
            StandardDialog dialog = null;
            Action closeAction = () =>
            {
                dialog.Hide();
                DialogWait.HideModal();
            };

            dialog = StandardDialog.CreateOK(title, Strings.GetString("LID_CONTRIBUTION_SUCCESSFUL"), closeAction);

            string chatMessage = Strings.GetStringFormat("LID_CHAT_MEMBER_HAS_MADE_DONATE", zenmetor.Gluon.Gluon.Instance.playerInfo.nickName);
            Env.chat.SendClanChatNotification(chatMessage, true);
        }

        public static void HandleDailyLimitResetSuccess()
        {
            var title = Strings.GetString("LID_DAILY_LIMIT_RESET_SUCCESS_TITLE");
            StandardDialog dialog = null;
            // On close, the limit is re-checked and the selection cleared only when the current
            // screen is still a ClanContributionScreen; otherwise closing does nothing more.
            Action closeAction = () =>
            {
                dialog.Hide();

                ClanContributionScreen currentScreen = ScreensManager.Instance.GetCurrentScreen() as ClanContributionScreen;

                if (currentScreen != null)
                {
                    currentScreen.UpdateContributionAvailability();
                    currentScreen.ClearSelection();
                }
            };

            dialog = StandardDialog.CreateOK(title, Strings.GetString("LID_DAILY_LIMIT_RESET_SUCCESSFUL"), closeAction);
        }

        public static void HandleDailyLimitResetFailure()
        {
            var title = Strings.GetString("LID_DAILY_LIMIT_RESET_FAILURE_TITLE");
            // No close action is passed here, and no modal wait is hidden.
            StandardDialog.CreateOK(title, Strings.GetString("LID_DAILY_LIMIT_RESET_FAILURE_BODY"), null);
        }

        #endregion

        public ClanXPBar levelingBar;
        public UnityEngine.GameObject clearSelectionButton;
        public UnityEngine.GameObject contributeButton;
        public ScreenPage DailyLimitPage;
        public UnityEngine.GameObject ContributionButtons;
		public LabelLocalization personalContributionLabel;

        public override string TopPanelTitle
        {
            get { return "LID_CLAN_CONTRIBUTION_SCREEN_TITLE"; }
        }

        public override BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.None; }
        }

        public override bool IsCached()
        {
            return true;
        }

        public override string GetScreenName()
        {
            return "ClanContributionStoreScreen";
        }

        /// <summary>
        /// The contribute button sits under ContributionButtons, which Select shows only for a
        /// ClanContributionPage, so the cast here expects such a page.
        /// </summary>
        public void Contribute()
        {
            DialogWait.ShowModal();

            (_activePage as ClanContributionPage).Contribute();
        }

        /// <summary>
        /// Both buttons stay disabled until OnCXPChanged reports a positive value again.
        /// </summary>
        public void ClearSelection()
        {
            (_activePage as ClanContributionPage).ClearSelection();

            UIUtil.EnableUIButtonsImplicit(false, contributeButton);
            UIUtil.EnableUIButtonsImplicit(false, clearSelectionButton);
        }

        public void Refresh()
        {
            (_activePage as ClanContributionPage).Refresh();
            levelingBar.UpdateCurrentValues();
            UpdatePersonalContributionPanel();
        }

        public void FinishContribution()
        {
            ClearSelection();
            Refresh();
            DialogWait.HideModal();
            HandleContributionSuccess();
            // Passing the selected tab keeps the player on the same page after the limit check,
            // instead of going back to the initial tab.
            UpdateContributionAvailability(TabControl.SelectedItem); 
        }

        public void OnLocalWatchdogItemExpired(string itemId)
        {
            // Only this watchdog entry triggers a new availability check; other ids are ignored.
            if (itemId.Equals("contribution_daily_limit_reset"))
            {
                UpdateContributionAvailability();
            }
        }

        public void OnCountableAmountChanged(string id, long amount)
        {
            // Amount changes matter only to a currency page; on any other page they are dropped.
            ClanContributionCurrencyPage activeCurrencyPage = _activePage as ClanContributionCurrencyPage;
            if (activeCurrencyPage != null)
            {
                activeCurrencyPage.HandleCountableAmountChanged(id, amount);
            }
        }

        public void OnPersonalContributionDetailsPressed()
        {
            PersonalContributionInfoDialog.Create();
        }

        /// <summary>
        /// The initial tab is selected first, then the availability check runs last and may replace
        /// that selection with DailyLimitPage.
        /// </summary>
        protected override void OnActivate()
        {
            levelingBar.Init();
            levelingBar.ScrollToCurrentLevel();
            UpdatePersonalContributionPanel();
			
            TabControl.IsEnabled = true;
            TabControl.SelectItem(TabControl.InitiallySelectedItem, true, true);

            GameMessenger.Get<MessageLocalWatchdogItemExpired>().Subscribe(this);
            GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);

            UpdateContributionAvailability();
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            // Deselecting here means the next OnActivate selects the initial tab afresh.
            TabControl.SelectItem(null, false);
            GameMessenger.UnsubscribeFromAll(this);
        }

        /// <summary>
        /// Unsubscribes again in case the screen is destroyed while still active.
        /// </summary>
        protected void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        protected override void Select(ScreenPage page)
        {
            base.Select(page);

            var contributionsPage = page as ClanContributionPage;

            ContributionButtons.SetActive(contributionsPage != null);

            if(contributionsPage == null)
                return;

            // Each time a contribution page is selected it is given OnCXPChanged as its callback.
            contributionsPage.Init(OnCXPChanged);
        }

        /// <summary>
        /// Contribute needs a positive value and canContribute; clear needs only a positive value.
        /// For 50 with canContribute false, clear is enabled and contribute is not; for 0 both are
        /// disabled.
        /// </summary>
        private void OnCXPChanged (long newValue, bool canContribute)
        {
            levelingBar.SetAdditionalXp(newValue);
            UIUtil.EnableUIButtonsImplicit(newValue > 0 && canContribute, contributeButton);
            UIUtil.EnableUIButtonsImplicit(newValue > 0, clearSelectionButton);
        }

        private void UpdateContributionAvailability()
        {
            UpdateContributionAvailability(TabControl.InitiallySelectedItem);
        }

        /// <summary>
        /// With the limit reached, every tab button is disabled, the selection is cleared and
        /// DailyLimitPage is shown; otherwise all tabs are enabled and currentTabButton is
        /// selected.
        /// </summary>
        private void UpdateContributionAvailability(NGUIControlsLibrary.TabButton currentTabButton)
        {
            bool isLimitReached = Env.clan.rules.IsDailyLimitReached();

            TabControl.Items.ForEach((b) => UIUtil.EnableUIButtonsImplicit(!isLimitReached, b.gameObject));
            TabControl.SelectItem(isLimitReached ? null : currentTabButton, true, true);

            if (isLimitReached)
            {
                Select(DailyLimitPage);
            }   
        }

		private void UpdatePersonalContributionPanel()
        {
            // Shows the level of the player's contribution level reference as a plain number.
            int level = Env.play.rules.GetPersonalRules().GetContributionLevelRef().level;
            personalContributionLabel.nonLocalizedText = level.ToString();
        }
    }
}
