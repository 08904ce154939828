using System;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// A page of the clan contribution screen where the player picks what to give. The page tells
    /// the screen, through the callback given to Init, how much clan XP the selection is worth and
    /// whether it can be contributed.
    /// </summary>
    public abstract class ClanContributionPage : ScreenPage
    {
        protected Action<long, bool> _cxpChangedCallback;

        public virtual void Init(Action<long, bool> cxpChangedCallback)
        {
            _cxpChangedCallback = cxpChangedCallback;
        }

        /// <summary>
        /// Contributes the selection; the screen has shown the wait dialog.
        /// </summary>
        public abstract void Contribute();

        public abstract void ClearSelection();

        /// <summary>
        /// Reads the clan's and the player's figures again.
        /// </summary>
        public abstract void Refresh();
    }
}
