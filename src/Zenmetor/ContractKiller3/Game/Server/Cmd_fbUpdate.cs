using Zenmetor.JSON;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Sends the player's Facebook id and gets the Facebook messages (requests, gifts) waiting for
    /// the player.
    /// </summary>
    public class Cmd_fbUpdate : Cmd
    {
        public Action<Cmd_fbUpdate.Response> OnResponse;

        public Cmd_fbUpdate(Cmd_fbUpdate.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "fbUpdate"; } }

            public class Parameters: Cmd.Parameters
            {
                /// <summary>
                /// Unset when the player is not logged in to Facebook.
                /// </summary>
                public string fb_id;
            }
        }

        public class Response: BaseResponse
        {
            public List<FacebookEDSMessage> messages;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Question; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_fbUpdate.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_fbUpdate.Response) response); }
    }
}
