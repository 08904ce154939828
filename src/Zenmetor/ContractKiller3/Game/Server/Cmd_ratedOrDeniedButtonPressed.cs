/*
 * Sends the parameterless "ratedOrDeniedButtonPressed" command as a directive and passes the
 * decoded string result to OnResponse. HandleDefaultResponse instead gives the handler a fresh
 * Response with result "OK".
 */
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_ratedOrDeniedButtonPressed : Cmd
    {
        public Action<Cmd_ratedOrDeniedButtonPressed.Response> OnResponse;

        public Cmd_ratedOrDeniedButtonPressed(Cmd_ratedOrDeniedButtonPressed.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "ratedOrDeniedButtonPressed"; } }

            /// <summary>
            /// This class has no fields because the command name is the whole request.
            /// </summary>
            public class Parameters: Cmd.Parameters
            {
            }
        }

        public class Response: BaseResponse
        {
            public string result;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Directive; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_ratedOrDeniedButtonPressed.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_ratedOrDeniedButtonPressed.Response) response); }

        /// <summary>
        /// Builds the reply locally, so nothing is decoded and result is always "OK".
        /// </summary>
        protected override void HandleDefaultResponse()
        { if(OnResponse != null) OnResponse(new Cmd_ratedOrDeniedButtonPressed.Response() { result = "OK" }); }
    }
}
