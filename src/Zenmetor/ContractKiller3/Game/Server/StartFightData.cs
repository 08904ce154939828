/*
 * Fight-start data: the reward, enemy trap levels keyed by id, and the lists of activated and
 * deactivated trap ids.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class StartFightData 
    {
        public RewardData reward;
        public Dictionary<string, int> enemyTrapsLevels;
        public List<string> activatedTraps;
        public List<string> deactivatedTraps;
    }
}
