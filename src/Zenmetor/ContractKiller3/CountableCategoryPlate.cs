/*
 * Equipment category plate that also shows how many of one countable item the player holds. The
 * amount is read from the play rules at Start and on every enable, and afterwards follows
 * amount-changed messages that are filtered by this plate's countable id. The subscription is
 * dropped when the object is destroyed.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CountableCategoryPlate : EquipmentCategoryPlate, Message.ISubscriber, MessageCountableAmountChanged.ISubscriber
    {
        public CountableItemType CountableType;

        public GameObject AmountPositive;
        public GameObject AmountZero;

        public LabelLocalization AmountPositiveLabel;
        public LabelLocalization AmountZeroLabel;

        /// <summary>
        /// Derived on each read from CountableType, so changing the type in the inspector changes
        /// which messages are accepted.
        /// </summary>
        private string _countableId
        {
            get { return CountableItem.id(CountableType); }
        }

        public override void Start()
        {
            base.Start();
            RefreshAmount(Env.play.rules.GetAmount(_countableId));
            GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
        }

        void OnEnable()
        {
            // Rereads the amount whenever the plate is shown again, so the labels match the rules
            // without waiting for a message.
            RefreshAmount(Env.play.rules.GetAmount(_countableId));
        }

        void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void OnCountableAmountChanged(string id, long amount)
        {
            if (id == _countableId)
            {
                RefreshAmount(amount);
            }
        }

        /// <summary>
        /// Both labels animate to the same value with "n0" formatting, so 12345 shows with group
        /// separators (for example "12,345" in an English culture). A positive amount shows the
        /// AmountPositive group; zero or a negative amount shows AmountZero.
        /// </summary>
        private void RefreshAmount(long amount)
        {
            UIAnimationPresets.SetCountAndAnimate(AmountPositiveLabel, amount, f => f.ToString("n0"));
            UIAnimationPresets.SetCountAndAnimate(AmountZeroLabel, amount, f => f.ToString("n0"));

            var isEmpty = amount > 0;
            AmountPositive.SetActive(isEmpty);
            AmountZero.SetActive(!isEmpty);
        }
    }
}
