/*
 * Wraps the "fbReceive" server command. The constructor wraps a Facebook id and a list of message
 * ids in a Request for BuildRequest. The JSON reply decodes into a Response holding a result
 * string, which HandleResponse passes to OnResponse when a handler is set.
 */
using Zenmetor.JSON;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Claims the gifts of the Facebook messages; the client gives them only on "OK".
    /// </summary>
    public class Cmd_fbReceive : Cmd
    {
        public Action<Cmd_fbReceive.Response> OnResponse;

        public Cmd_fbReceive(Cmd_fbReceive.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "fbReceive"; } }

            public class Parameters: Cmd.Parameters
            {
                /// <summary>
                /// Codec fields keep their names, so this stays facebookId even though Cmd_fbUpdate
                /// names its id fb_id.
                /// </summary>
                public string facebookId;

                /// <summary>
                /// One request can claim several messages at once.
                /// </summary>
                public List<string> messageIDs;
            }
        }

        public class Response: BaseResponse
        {
            public string result;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Exchange; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_fbReceive.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_fbReceive.Response) response); }
    }
}
