/*
 * Sends SubsValidate with the hc amount and hands the decoded reply to OnResponse. Its flow is
 * Exchange and it keeps the base class's empty default reply, so the listener is never called
 * without a server reply.
 */
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Asks the server to grant the hc of the player's subscription; the client adds it with the reply.
    /// </summary>
    public class Cmd_SubsValidate : Cmd
    {
        public Action<Cmd_SubsValidate.Response> OnResponse;

        /// <summary>
        /// BuildRequest serializes args at once, so changing them after construction changes
        /// nothing that is sent.
        /// </summary>
        public Cmd_SubsValidate(Cmd_SubsValidate.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "SubsValidate"; } }

            public class Parameters: Cmd.Parameters
            {
                public int HCAmount;
            }
        }

        public class Response: BaseResponse
        {
            public string result;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Exchange; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_SubsValidate.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        /// <summary>
        /// With no listener set, the reply is dropped.
        /// </summary>
        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_SubsValidate.Response) response); }
    }
}
