/*
 * Holds the server's verdict on a receipt: whether the purchase should be finalized, whether it
 * was consumed, and an error type from the Gluon library.
 */
using zenmetor.Gluon;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class IAPResponse : BaseResponse
    {
        public bool shouldFinalize;
        public bool consumed;
        public zenmetor.Gluon.ErrorType errorType;
    }
}
