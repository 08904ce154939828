/*
 * Sends one finishedMissionId with the "saveDoubleCVAMission" command as a directive and passes
 * the decoded string result to OnResponse. Through HandleDefaultResponse the handler instead gets
 * a local Response with result "OK".
 */
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_saveDoubleCVAMission : Cmd
    {
        public Action<Cmd_saveDoubleCVAMission.Response> OnResponse;

        public Cmd_saveDoubleCVAMission(Cmd_saveDoubleCVAMission.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "saveDoubleCVAMission"; } }

            public class Parameters: Cmd.Parameters
            {
                /// <summary>
                /// Each request carries a single id, so saving several missions takes several
                /// commands.
                /// </summary>
                public string finishedMissionId;
            }
        }

        public class Response: BaseResponse
        {
            public string result;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Directive; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_saveDoubleCVAMission.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_saveDoubleCVAMission.Response) response); }

        /// <summary>
        /// The local reply copies nothing from the request, so the reply alone does not show which
        /// mission it belongs to.
        /// </summary>
        protected override void HandleDefaultResponse()
        { if(OnResponse != null) OnResponse(new Cmd_saveDoubleCVAMission.Response() { result = "OK" }); }
    }
}
