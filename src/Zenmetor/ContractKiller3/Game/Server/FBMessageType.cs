/*
 * Tells apart the two FB message kinds: Invite and Gift.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server{
    public enum FBMessageType{
        Invite,
        Gift
    }
}
