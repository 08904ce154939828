/*
 * Client-side play rules, identical to PlayRules except that personal rules are created as
 * ClientPersonalRules bound to this instance.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game {
    public class ClientPlayRules : PlayRules {
        public ClientPlayRules(IReference iReference, StoreRules storeRules, GameState gameState, IPlayRulesCallbackReceiver callbackReceiver) : base(iReference, storeRules, gameState, callbackReceiver) {
        }

        protected override PersonalRules CreatePersonalRules() {
            return new ClientPersonalRules(this);
        }
    }
}
