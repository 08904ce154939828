/*
 * Sends the parameterless "leaveClan" command and passes the decoded RemoveFromClanCmdResponse to
 * OnResponse. It shares that reply type with Cmd_kickFromClan but uses the Question flow where
 * that command uses Exchange.
 */
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_leaveClan : Cmd
    {
        public Action<RemoveFromClanCmdResponse> OnResponse;

        public Cmd_leaveClan(Cmd_leaveClan.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "leaveClan"; } }

            /// <summary>
            /// This class is empty because the request carries only its command name.
            /// </summary>
            public class Parameters: Cmd.Parameters
            {
            }
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Question; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<RemoveFromClanCmdResponse>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((RemoveFromClanCmdResponse) response); }
    }
}
