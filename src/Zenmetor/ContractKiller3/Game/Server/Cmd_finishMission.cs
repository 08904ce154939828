using Zenmetor.JSON;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Sends the result of a mission; the server picks the reward and the dropped items.
    /// </summary>
    public class Cmd_finishMission : Cmd
    {
        public Action<Cmd_finishMission.Response> OnResponse;

        public Cmd_finishMission(Cmd_finishMission.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "finishMission"; } }

            public class Parameters: Cmd.Parameters
            {
                public MissionResult result;

                /// <summary>
                /// Whether a video offer (CVA) for this result could be shown.
                /// </summary>
                public bool isOfferVideoAvailaible;
            }
        }

        public class Response: BaseResponse
        {
            public bool win;

            /// <summary>
            /// The RewardRef given; empty when none.
            /// </summary>
            public string rewardId;

            /// <summary>
            /// Store item ids.
            /// </summary>
            public List<string> dropped_store_items;

            public DateTime serverTime;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Question; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_finishMission.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_finishMission.Response) response); }
    }
}
