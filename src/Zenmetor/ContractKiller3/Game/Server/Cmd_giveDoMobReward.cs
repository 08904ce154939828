/*
 * Sends the parameterless "giveDoMobReward" command and passes a Response with a bool result and a
 * long nextVideoTimestamp to OnResponse. Through HandleDefaultResponse the handler gets result
 * true with nextVideoTimestamp left at 0, so that path carries no real next time.
 */
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_giveDoMobReward : Cmd
    {
        public Action<Cmd_giveDoMobReward.Response> OnResponse;

        public Cmd_giveDoMobReward(Cmd_giveDoMobReward.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "giveDoMobReward"; } }

            /// <summary>
            /// This class is empty because the command name alone makes up the request.
            /// </summary>
            public class Parameters: Cmd.Parameters
            {
            }
        }

        public class Response: BaseResponse
        {
            public bool result;

            public long nextVideoTimestamp;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Directive; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_giveDoMobReward.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_giveDoMobReward.Response) response); }

        protected override void HandleDefaultResponse()
        { if(OnResponse != null) OnResponse(new Cmd_giveDoMobReward.Response() { result = true }); }
    }
}
