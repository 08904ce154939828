using Zenmetor.JSON;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Sends the result of a challenge duel; the server works out the reward and the drop.
    /// </summary>
    public class Cmd_finishChallengeDuel : Cmd
    {
        public Action<Cmd_finishChallengeDuel.Response> OnResponse;

        public Cmd_finishChallengeDuel(Cmd_finishChallengeDuel.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "finishChallengeDuel"; } }

            public class Parameters: Cmd.Parameters
            {
                public MissionResult result;
            }
        }

        public class Response: BaseResponse
        {
            public RewardData reward;

            /// <summary>
            /// Store item ids.
            /// </summary>
            public List<string> dropped_store_items;

            /// <summary>
            /// The mail the opponent gets about the challenge.
            /// </summary>
            public string mailId;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Question; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_finishChallengeDuel.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_finishChallengeDuel.Response) response); }
    }
}
