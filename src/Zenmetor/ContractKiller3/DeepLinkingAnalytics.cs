/*
 * Keeps the screen and select values of the latest deep link and reports them as a DEEP_LINK
 * analytics event, merged with the PLST and NAV data groups. GetDataGroupDL reports dl "0" with
 * empty fields until Process has run once. After that the active flag stays true.
 */
using System.Collections.Generic;


namespace Zenmetor.ContractKiller3
{
    public class DeepLinkingAnalytics
    {
        #region - – – – – VARIABLES – – – – -

        private bool _active;
        private string _screen;
        private string _select;

        #endregion
    
        #region - – – – – DEBUG – – – – -

        public DeepLinkingAnalytics()
        {
        }

        #endregion

        #region - – – – – INTERFACE METHODS – – – – -


        public void Process(string screen, string select)
        {
            Update(screen, select);
            // Update must run first, because LogEvent calls GetDataGroupDL and the event has to
            // carry the new values.
            LogEvent();
        }

        public Dictionary<string, string> GetDataGroupDL()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();

            if (_active == true)
            {
                data.Add("dl", "1");
                data.Add("screen", _screen);
                data.Add("select", _select);
            }
            else
            {
                // The same three keys are sent either way, so the group's shape never changes.
                // After Process("shop", "item") it reads dl=1, screen=shop, select=item.
                data.Add("dl", "0");
                data.Add("screen", string.Empty);
                data.Add("select", string.Empty);
            }

            return data;
        }

        #endregion

        #region - – – – – METHODS – – – – -

        private void Update(string screen, string select)
        {
            _active = true;
            _screen = screen;
            _select = select;
        }

        private void LogEvent()
        {
            Env.gameAnalytics.LogEvent("AD", "DEEP_LINK", string.Empty, "DEEP_LINK", null, null, Services.GameAnalytics.Merge(
                Analytics.Data.GetDataGroupPLST(false),
                Analytics.Data.GetDataGroupNAV(),
                GetDataGroupDL()
            ));
        }

        #endregion
    }
}
