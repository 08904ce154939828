namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Tells the server that the player fights the next walled-garden bot; the client builds the
    /// opponent itself.
    /// </summary>
    public class Cmd_findWGOpponent : EmptyReqDefaultDirective
    {
        public override string command { get { return "findWGOpponent"; } }
    }
}
