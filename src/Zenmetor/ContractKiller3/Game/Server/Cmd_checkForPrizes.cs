using Zenmetor.JSON;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Asks for the prizes that wait for the player (the server flags them with pendingRewards).
    /// </summary>
    public class Cmd_checkForPrizes : Cmd
    {
        public Action<Cmd_checkForPrizes.Response> OnResponse;

        public Cmd_checkForPrizes(Cmd_checkForPrizes.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "checkForPrizes"; } }

            public class Parameters: Cmd.Parameters
            {
            }
        }

        public class Response: BaseResponse
        {
            /// <summary>
            /// Null or empty when there are none.
            /// </summary>
            public List<RewardEventBody> rewards;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Question; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_checkForPrizes.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_checkForPrizes.Response) response); }
    }
}
