/*
 * Sends a userId with the "kickFromClan" command using the Exchange flow. The reply decodes into
 * the shared RemoveFromClanCmdResponse, the same type Cmd_leaveClan uses, so one handler can serve
 * both commands.
 */
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_kickFromClan : Cmd
    {
        public Action<RemoveFromClanCmdResponse> OnResponse;

        public Cmd_kickFromClan(Cmd_kickFromClan.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "kickFromClan"; } }

            public class Parameters: Cmd.Parameters
            {
                public string userId;
            }
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Exchange; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<RemoveFromClanCmdResponse>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        /// <summary>
        /// A reply of any type other than RemoveFromClanCmdResponse throws on this cast.
        /// </summary>
        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((RemoveFromClanCmdResponse) response); }
    }
}
