/*
 * Tracks a command from pending start, through sent and waiting, to a received response or
 * failure.
 */
namespace Zenmetor.ContractKiller3.Game.Server{
    public enum CmdState
    {
        PendingForStart,
        SentAndWaitingForResponse,
        ReceivedResponse,
        Failed,
    }
}
