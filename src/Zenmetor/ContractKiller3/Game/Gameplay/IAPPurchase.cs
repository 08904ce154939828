using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Gameplay
{
    /// <summary>
    /// One in-app purchase as a network operation: it opens the store (IAPs.BeginIAPs), buys the
    /// product, reports how the store's transaction ended through exactly one of the callbacks, and
    /// finishes. The store's receipt is validated on the server by IAPs itself, which queues the
    /// validation command when the receipt arrives and hands it to OnValidationQueued while the purchase
    /// runs; the store stand-ins report no parental denial.
    /// </summary>
    public class IAPPurchase : GameAction
    {
        private readonly IAPRef _iap;

        public IAPPurchase(IAPRef iap)
        {
            _iap = iap;
        }

        /// <summary>
        /// The store completed the transaction.
        /// </summary>
        public Action OnSucceed;

        /// <summary>
        /// The command that validates the purchase on the server was queued.
        /// </summary>
        public Action<Cmd> OnValidationQueued;

        public Action OnCanceled;

        public Action OnDeniedByParentalControl;

        /// <summary>
        /// The transaction failed, or the store could not be opened; with the store's error code (0
        /// when it gave none).
        /// </summary>
        public Action<int> OnTransactionFailed;

        public override void Start()
        {
            base.Start();
            Env.iaps.ValidationQueued += OnValidationQueued;
            Env.iaps.BeginIAPs(Buy, () => Fail(0, null));
        }

        /// <summary>
        /// Stops waiting for the store; a transaction already sent to it is not answered here.
        /// </summary>
        public override void Terminate()
        {
            if (actionState == ActionState.Started)
            {
                Env.iaps.EndIAPs();
            }
            base.Terminate();
        }

        protected override void Release()
        {
            Env.iaps.ValidationQueued -= OnValidationQueued;
            base.Release();
        }

        private void Buy()
        {
            if (actionState != ActionState.Started)
            {
                return;
            }
            Env.iaps.BuyIAP(_iap, Succeed, Cancel, Fail);
        }

        private void Succeed()
        {
            LangUtils.InvokeEvent(OnSucceed);
            Finish();
        }

        private void Cancel()
        {
            LangUtils.InvokeEvent(OnCanceled);
            Finish();
        }

        private void Fail(int errorCode, string errorMessage)
        {
            LangUtils.InvokeEvent(OnTransactionFailed, errorCode);
            Finish();
        }
    }
}
