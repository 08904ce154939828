/*
 * Tints an endless-mode mission icon according to whether endless mode can be played at the
 * current server time. SetIcon rechecks this at Start, every ten seconds from Update, and whenever
 * an item-equipped message arrives. The subscription made in Start is removed in OnDestroy.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    public class EndlessMissionIcon : MissionIcon, Message.ISubscriber, MessageItemEquipped.ISubscriber
    {
        /// <summary>
        /// Widget and colour pairs applied when endless mode is available. Null entries are
        /// skipped.
        /// </summary>
        public List<WidgetColor> WidgetColorsWhenAvailable = new List<WidgetColor>();
        
        private DoRarely _updateIconDelay = new DoRarely();

        private void Awake()
        {
        }

        void Start()
        {
            GameMessenger.Get<MessageItemEquipped>().Subscribe(this);
            SetIcon();
        }

        protected override void Update()
        {
            base.Update();
            if(_updateIconDelay.DoEvery(10.0f))
            {
                SetIcon();
            }
        }

        void OnDestroy()
        {
            GameMessenger.Get<MessageItemEquipped>().Unsubscribe(this);
        }

        public void OnItemEquipped(string itemId)
        {
            SetIcon();
        }

        public void SetAvailable()
        {
            foreach (var widgetColorChange in WidgetColorsWhenAvailable)
            {
                if (widgetColorChange != null)
                {
                    widgetColorChange.Widget.color = widgetColorChange.Color;
                }
            }
        }

        /// <summary>
        /// The unavailable branch calls SetUnavailable from MissionIcon.
        /// </summary>
        public void SetIcon()
        {
            EndlessModeRules endlessModeRules = Env.play.rules.GetEndlessModeRules();
            bool available = endlessModeRules.CanPlayNow(Env.serverTime.UtcNow);
            if (available)
            {
                SetAvailable();
            }
            else
            {
                SetUnavailable();
            }
        }
    }
}
