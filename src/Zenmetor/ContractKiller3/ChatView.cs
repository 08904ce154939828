using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// The chat panel over the menu screens (ScreensManager.ChatView). While locked (the tutorial
    /// has not reached the chat) its button shows the lock and the panel does not open; while
    /// disabled (a screen that needs the room, such as the mystery box) it is hidden.
    /// </summary>
    public class ChatView : MonoBehaviour
    {
        public GameObject panel;
        public GameObject lockIcon;

        private bool _locked;
        private bool _disabled;

        public bool isOpened { get; private set; }

        public void SetLocked(bool locked)
        {
            _locked = locked;
            if (lockIcon != null)
            {
                lockIcon.SetActive(locked);
            }
            if (locked)
            {
                Close();
            }
        }

        public void SetDisabled(bool disabled)
        {
            _disabled = disabled;
            if (disabled)
            {
                Close();
            }
            gameObject.SetActive(!disabled);
        }

        /// <summary>
        /// The chat button.
        /// </summary>
        public void Open()
        {
            if (_locked || _disabled)
            {
                return;
            }
            isOpened = true;
            if (panel != null)
            {
                panel.SetActive(true);
            }
        }

        public void Close()
        {
            isOpened = false;
            if (panel != null)
            {
                panel.SetActive(false);
            }
        }
    }
}
