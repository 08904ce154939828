/*
 * Reward event payload: a message and the ids of its rewards.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class RewardEventBody
    {
        public string message;
        public List<string> rewardIds;
    }
}
