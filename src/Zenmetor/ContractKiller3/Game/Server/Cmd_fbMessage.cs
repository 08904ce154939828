/*
 * Wraps the "fbMessage" server command. The constructor puts the caller's FacebookEDSMessage into
 * a Request and passes it to BuildRequest. The decoded JSON reply reaches OnResponse through
 * HandleResponse.
 */
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Sends a Facebook message (an invite, a gift) through the server.
    /// </summary>
    public class Cmd_fbMessage : Cmd
    {
        /// <summary>
        /// When this is null, HandleResponse does nothing with the reply.
        /// </summary>
        public Action<Cmd_fbMessage.Response> OnResponse;

        public Cmd_fbMessage(Cmd_fbMessage.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "fbMessage"; } }

            public class Parameters: Cmd.Parameters
            {
                public FacebookEDSMessage msg;
            }
        }

        public class Response: BaseResponse
        {
            public string result;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Exchange; }

        /// <summary>
        /// The reply carries only a result string, decoded into Response.
        /// </summary>
        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_fbMessage.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_fbMessage.Response) response); }
    }
}
