/*
 * Serializable record holding a single Id string and nothing else.
 */
using System;
using Zenmetor.ContractKiller3.Model;
namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class RevengedMailData
    {
        public string Id;
    }
}
