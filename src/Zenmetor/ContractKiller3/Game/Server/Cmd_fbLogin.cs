/*
 * Wraps the "fbLogin" server command. The constructor puts the caller's FacebookPlayer into a
 * Request and hands it to BuildRequest. The JSON reply decodes into Response, and HandleResponse
 * passes it to OnResponse.
 */
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Links the player to a Facebook account; the login reward is given only on "OK".
    /// </summary>
    public class Cmd_fbLogin : Cmd
    {
        /// <summary>
        /// Set this before the reply arrives; when it is null, HandleResponse drops the reply.
        /// </summary>
        public Action<Cmd_fbLogin.Response> OnResponse;

        public Cmd_fbLogin(Cmd_fbLogin.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "fbLogin"; } }

            public class Parameters: Cmd.Parameters
            {
                public FacebookPlayer player;
            }
        }

        public class Response: BaseResponse
        {
            public string result;
        }

        /// <summary>
        /// Exchange flow, whereas Cmd_fbUpdate asks with the Question flow.
        /// </summary>
        protected override CmdFlow GetFlow()
        { return CmdFlow.Exchange; }

        /// <summary>
        /// Every command in this namespace hands JSONCodec.Decode this same namespace string.
        /// </summary>
        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_fbLogin.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_fbLogin.Response) response); }
    }
}
