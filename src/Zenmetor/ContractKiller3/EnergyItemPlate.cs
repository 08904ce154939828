/*
 * Store plate for an energy refill item, where Full picks the full or the partial refill. It shows
 * how many of the item the player owns and offers Buy when energy is already full or none are
 * owned, and Use otherwise. The plate initializes itself in Start, refreshes on energy changes and
 * on amount changes for its own item, and unsubscribes on destroy.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class EnergyItemPlate : PurchasableItemPlate,
        Message.ISubscriber,
        MessageCountableAmountChanged.ISubscriber,
        MessageEnergyChanged.ISubscriber
    {
        public bool Full;

        public LabelLocalization Amount;

        public UnityEngine.GameObject ButtonUse;

        public override void Refresh()
        {
            // The owned amount is written before the base refresh runs.
            Amount.nonLocalizedText = GetAmount().ToString();
            base.Refresh();
        }

        public override void RefreshSale()
        {
            base.RefreshSale();

            ButtonBuy.gameObject.SetActive(CanBePurchased);
            // The two buttons are toggled as opposites; for example, energy that is not full with
            // 2 items owned shows Use.
            ButtonUse.SetActive(!CanBePurchased);
        }

        protected override bool CanBePurchased
        {
            get { return Env.play.IsEnergyFull() || GetAmount() == 0; }
        }

        protected override void Start()
        {
            base.Start();
            // The item is chosen at Start from Full; -1 is passed as the level.
            Init(Env.play.GetRefillEnergyItem(Full), -1);

            GameMessenger.Get<MessageEnergyChanged>().Subscribe(this);
            GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
        }

        protected override void OnDestroy()
        {
           // Unsubscribes before the base teardown runs.
           GameMessenger.UnsubscribeFromAll(this);
            base.OnDestroy();
        }

        protected override void Buy(StoreItemRef storeItem, CountableItemType currency, long price, bool withConversion)
        {
            // The countable purchase is made first, and then the base Buy runs with the same
            // arguments.
            Env.play.BuyCountable(storeItem, currency, price, withConversion);

            base.Buy(storeItem, currency, price, withConversion);
        }

        public void Use()
        {
            // Full energy only brings up an informational dialog, and nothing is consumed.
            if (Env.play.IsEnergyFull())
            {
                StandardDialog.CreateOK(
                    Zenmetor.Localization.Strings.GetString("LID_FULL_ENERGY_TITLE"),
                    Zenmetor.Localization.Strings.GetString("LID_FULL_ENERGY_MESSAGE")
                );
            }
            else
            {
                var item = CountableItem.fromString(Item.item.id);

                // If the rules do not allow consuming the item, Use does nothing.
                if (Env.play.rules.CanConsumeItem(item))
                {
                    Env.play.ConsumeEnergyItem(item);
                }
            }
        }

        public void OnEnergyChanged(int amount)
        {
            Refresh();
        }

        public void OnCountableAmountChanged(string id, long amount)
        {
            // Compares against the countable item id, the same id GetAmount uses.
            if (id == Item.item.id)
            {
                Refresh();
            }
        }

        private long GetAmount()
        {
            return Env.play.rules.GetAmount(Item.item.id);
        }
    }
}
