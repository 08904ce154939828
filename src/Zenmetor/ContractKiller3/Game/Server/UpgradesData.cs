/*
 * Maps each UpgradeType to one upgrade id, so there is at most one upgrade per type.
 */
using System.Collections.Generic;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class UpgradesData :
            Dictionary< UpgradeType, string >
    {
    }
}
