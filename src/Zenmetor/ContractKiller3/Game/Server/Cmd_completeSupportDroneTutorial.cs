/*
 * Sends the parameterless completeSupportDroneTutorial command through Cmd. The request is built
 * once, in the constructor. BuildResponse decodes the server's JSON into a Response, and either
 * HandleResponse or HandleDefaultResponse hands a Response to OnResponse when a listener is set.
 */
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Tells the server that the support drone tutorial is done; the rules record it in the reply's
    /// listener, and the default reply is "OK".
    /// </summary>
    public class Cmd_completeSupportDroneTutorial : Cmd
    {
        public Action<Cmd_completeSupportDroneTutorial.Response> OnResponse;

        public Cmd_completeSupportDroneTutorial(Cmd_completeSupportDroneTutorial.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            /// <summary>
            /// This is the command name this Request reports, so it must match the server's command
            /// exactly.
            /// </summary>
            public override string command { get { return "completeSupportDroneTutorial"; } }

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
        { return JSONCodec.Decode<Cmd_completeSupportDroneTutorial.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        /// <summary>
        /// The cast succeeds only when response holds a Cmd_completeSupportDroneTutorial.Response,
        /// such as the object BuildResponse returns; any other object throws InvalidCastException.
        /// </summary>
        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_completeSupportDroneTutorial.Response) response); }

        protected override void HandleDefaultResponse()
        { if(OnResponse != null) OnResponse(new Cmd_completeSupportDroneTutorial.Response() { result = "OK" }); }
    }
}
