/*
 * Names three kinds of server command: directive, question and exchange.
 */
namespace Zenmetor.ContractKiller3.Game.Server{
    public enum CmdFlow
    {
        Directive,
        Question,
        Exchange,
    }
}
