/*
 * Declares the parameterless "joinClanGroup" directive, which also implements IUniqueCommand
 * through two settable properties.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_joinClanGroup : EmptyReqDefaultDirective, Services.IUniqueCommand
    {
        public override string command { get { return "joinClanGroup"; } }

        public object UniquenessDomain { get; set; }

        public bool IsTimeCritical { get; set; }
    }
}
