using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server {
    /// <summary>
    /// The client's personal rules (ClientPlayRules creates them): the shared rules plus what only
    /// the client shows and plays, the gameplay effects that the contribution level gives.
    /// </summary>
    public class ClientPersonalRules : PersonalRules {
        /// <summary>
        /// The reference string that lists the GameplayEffectRef ids of the contribution perks,
        /// separated by ';'.
        /// </summary>
        const string CONTRIBUTION_GAMEPLAY_EFFECTS_ID = "personal_contribution_gameplay_effects";

        public ClientPersonalRules(PlayRules playRules) : base(playRules) {
        }

        /// <summary>
        /// The ids of the gameplay effects of the contribution perks; each effect's value is read
        /// by the contribution level. Empty when the reference lists none.
        /// </summary>
        public List<string> GetGameplayEffectsFromContribution() {
            return RefUtils.GetListOfString(reference, CONTRIBUTION_GAMEPLAY_EFFECTS_ID);
        }
    }
}
