/*
 * Shows a localized message for a set time. A static request is stored and picked up by the next
 * instance's Start, and Update hides the message when the time runs out.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialTempMessage : MonoBehaviour
    {
        public TutorialHUD HUD;

        private static bool _needToShow;
        private static string _messageId;
        private static float _showDuration;

        private float _showTimeLeft;

        public static void ShowLocalized(string messageId, float showDuration)
        {
            _messageId = messageId;
            _showDuration = showDuration;
            _needToShow = true;
        }

        private void Start()
        {
            if (_needToShow)
            {
                _showTimeLeft = _showDuration;

                HUD.Message.ShowLocalized(_messageId);

                _needToShow = false;
            }
        }

        private void Update()
        {
            if (_showTimeLeft > 0)
            {
                _showTimeLeft -= Time.deltaTime;

                // A duration of 3 hides the message on the first frame after 3 seconds; a duration
                // of 0 or less never hides it here.
                if (_showTimeLeft <= 0)
                    HUD.Message.Hide();
            }

        }
    }
}
