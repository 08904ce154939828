/*
 * Sends the parameterless "ratedPost" command as a directive and passes the decoded string result
 * to OnResponse. HandleDefaultResponse instead supplies a new Response with result "OK".
 */
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_ratedPost : Cmd
    {
        public Action<Cmd_ratedPost.Response> OnResponse;

        public Cmd_ratedPost(Cmd_ratedPost.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "ratedPost"; } }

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
        { return JSONCodec.Decode<Cmd_ratedPost.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        /// <summary>
        /// The cast assumes response holds the Response that BuildResponse produces, and a null
        /// value reaches the handler as null.
        /// </summary>
        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_ratedPost.Response) response); }

        protected override void HandleDefaultResponse()
        { if(OnResponse != null) OnResponse(new Cmd_ratedPost.Response() { result = "OK" }); }
    }
}
