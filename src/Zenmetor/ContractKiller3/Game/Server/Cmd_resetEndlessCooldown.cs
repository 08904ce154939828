/*
 * Reuses GenericCmd with an empty parameter class and DefaultResponse, so only the command name,
 * the Directive flow and a default reply of new DefaultResponse are written here.
 */
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class ResetEndlessCooldownCmdParams : Cmd.Parameters
    {
    }

    public class Cmd_resetEndlessCooldown : GenericCmd<ResetEndlessCooldownCmdParams, DefaultResponse>
    {
        public Cmd_resetEndlessCooldown(ResetEndlessCooldownCmdParams p) : base(p) { }

        public override string command { get { return "resetEndlessCooldown"; } }

        protected override void HandleDefaultResponse() { if(OnResponse != null) OnResponse(new DefaultResponse()); }
        protected override CmdFlow GetFlow() { return CmdFlow.Directive; }
    }
}
