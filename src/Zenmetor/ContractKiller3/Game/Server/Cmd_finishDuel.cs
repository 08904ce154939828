using Zenmetor.JSON;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Sends the result of a PvP duel; the server works out the reward, the drop and the mail sent to
    /// the opponent.
    /// </summary>
    public class Cmd_finishDuel : Cmd
    {
        public Action<Cmd_finishDuel.Response> OnResponse;

        public Cmd_finishDuel(Cmd_finishDuel.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "finishDuel"; } }

            public class Parameters: Cmd.Parameters
            {
                public MissionResult result;

                public bool isOfferVideoAvailaible;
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
            /// The mail the opponent gets about the attack.
            /// </summary>
            public string mailId;

            public DateTime serverTime;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Question; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_finishDuel.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_finishDuel.Response) response); }
    }
}
