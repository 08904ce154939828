/*
 * Wraps the parameterless completeDroneTutorial command for the Cmd pipeline. The constructor
 * hands a Request to BuildRequest, and BuildResponse decodes the server's JSON into a Response.
 * HandleResponse passes that Response to OnResponse, while HandleDefaultResponse builds one
 * locally, so the listener gets the same type on either path.
 */
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Tells the server that the drone tutorial is done; the rules record it in the reply's listener,
    /// and the default reply is "OK".
    /// </summary>
    public class Cmd_completeDroneTutorial : Cmd
    {
        /// <summary>
        /// If this is left null, both handlers do nothing and the reply is dropped, so assign it
        /// before a reply can arrive.
        /// </summary>
        public Action<Cmd_completeDroneTutorial.Response> OnResponse;

        public Cmd_completeDroneTutorial(Cmd_completeDroneTutorial.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "completeDroneTutorial"; } }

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
        { return JSONCodec.Decode<Cmd_completeDroneTutorial.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_completeDroneTutorial.Response) response); }

        /// <summary>
        /// No server text is decoded on this path; the listener gets a new Response built here.
        /// </summary>
        protected override void HandleDefaultResponse()
        { if(OnResponse != null) OnResponse(new Cmd_completeDroneTutorial.Response() { result = "OK" }); }
    }
}
