/*
 * Error panel for a failed download: DLCDownloadManager shows it, sets its message and calls Init
 * to clear the retry flag, then polls RetryPressed each frame. OnRetryPressed sets the flag, and
 * the flag stays set until Init runs again.
 */
using Zenmetor.AssetBundles;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class DLCDownloadErrorPlate : MonoBehaviour
    {
        public LabelLocalization errorLabel;

        private bool _retryPressed = false;

        public bool RetryPressed
        {
            get { return _retryPressed; }
        }

        public void Init()
        {
            _retryPressed = false;
        }

        public void SetVisible(bool visible)
        {
            transform.gameObject.SetActive(visible);
        }

        public void SetErrorLabel(string message_id)
        {
            // Without an assigned label the message id is ignored.
            if (errorLabel != null)
            {
                errorLabel.nonLocalizedText = Strings.GetString(message_id);
            }
        }

        public void OnRetryPressed()
        {
            _retryPressed = true;
        }
    }
}
