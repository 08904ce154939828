/*
 * Sends craftItem with a single store item id. The constructor wraps the Parameters in a Request
 * for BuildRequest, and BuildResponse decodes the server's JSON using a namespace prefix. Each
 * handler then passes a Response to OnResponse if a listener is set.
 */
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Tells the server that the player crafted the store item itemId from its recipe; the default
    /// reply is "OK".
    /// </summary>
    public class Cmd_craftItem : Cmd
    {
        public Action<Cmd_craftItem.Response> OnResponse;

        public Cmd_craftItem(Cmd_craftItem.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "craftItem"; } }

            public class Parameters: Cmd.Parameters
            {
                /// <summary>
                /// Nothing here checks this value for null or empty before it is sent.
                /// </summary>
                public string itemId;
            }
        }

        public class Response: BaseResponse
        {
            public string result;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Directive; }

        /// <summary>
        /// The second argument is the namespace prefix given to the decoder, the same one the other
        /// commands here pass.
        /// </summary>
        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_craftItem.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_craftItem.Response) response); }

        protected override void HandleDefaultResponse()
        { if(OnResponse != null) OnResponse(new Cmd_craftItem.Response() { result = "OK" }); }
    }
}
