using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game
{
  /// <summary>
  /// The client's clan rules (ClanService creates them): the shared rules plus what only the client
  /// plays, the gameplay effects that the clan's perks give.
  /// </summary>
  public class ClientClanRules : ClanRules
  {
    /// <summary>
    /// The reference string that lists the GameplayEffectRef ids of the clan perks, separated by
    /// ';'.
    /// </summary>
    private const string PERKS_GAMEPLAY_EFFECTS_ID = "clan_perks_gameplay_effects";

    public ClientClanRules(PlayRules playRules) : base(playRules)
    {
    }

    /// <summary>
    /// The ids of the gameplay effects of the clan perks; each effect's value is read by the clan
    /// level. Empty when the reference lists none.
    /// </summary>
    public List<string> GetGameplayEffectsFromPerks()
    {
      return RefUtils.GetListOfString(_playRules.reference, PERKS_GAMEPLAY_EFFECTS_ID);
    }
  }
}
