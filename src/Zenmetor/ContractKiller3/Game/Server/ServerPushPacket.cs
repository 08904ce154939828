/*
 * One server push message: id, sender's player info, send time, subject and body, as settable
 * properties.
 */
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class ServerPushPacket
    {
        public string id { get; set; }
        public zenmetor.Gluon.PlayerInfo fromPlayerInfo { get; set; }
        public DateTime sendTime { get; set; }
        public string subject { get; set; }
        public string body { get; set; }
    }
}
