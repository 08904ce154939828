/*
 * Holds the tutorial's HUD parts and switches them on and off together. It announces start and end
 * through game messages, so listeners can take or drop the HUD reference.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialHUD : MonoBehaviour
    {
        public TutorialHands Hands;
        public GUIMessage Message;
        public TutorialElements Elements;
        public TutorialTouchInput TouchInput;
        public TutorialFocus Focus;

        /// <summary>
        /// Not a serialized field; it always returns the TutorialArrow singleton.
        /// </summary>
        public TutorialArrow Arrow { get { return TutorialArrow.Instance; } }

        public void Activate()
        {
            ActivateEntity(Hands);
            ActivateEntity(Message);
            ActivateEntity(Elements);
            ActivateEntity(TouchInput);
            ActivateEntity(Focus);

            // change initial state
            if (Hands != null)
                Hands.Hide();
            if (Message != null)
                Message.Clear();

            // Sent last, once every part is active and reset.
            GameMessenger.Get<TutorialHUDStartedMessage>().Send(this);
        }

        public void Deactivate()
        {
            DeactivateEntity(Hands);
            DeactivateEntity(Elements);
            DeactivateEntity(TouchInput);
            DeactivateEntity(Focus);

            GameMessenger.Get<TutorialHUDDestroyedMessage>().Send();
        }

        private void Awake()
        {
            // Gives Focus the Elements reference once, when this component wakes.
            if (Focus != null)
                Focus.SetElements(Elements);
        }

        private void ActivateEntity(ITutorialEntity entity)
        {
            // Unassigned parts are skipped.
            if (entity != null)
            {
                entity.Activate();
            }
        }

        private void DeactivateEntity(ITutorialEntity entity)
        {
            if (entity != null)
            {
                entity.Deactivate();
            }
        }
    }
}
