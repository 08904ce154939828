/*
 * Sends the parameterless "leaderboardsSync" command and decodes the reply into sync and server
 * times, the active leaderboards and two string fields, then passes it to OnResponse.
 * Cmd_load.Response carries serverTime, lastLeaderboardSync and activeLeaderboards with the same
 * types, so code that reads only those three fields can take either reply.
 */
using Zenmetor.JSON;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_leaderboardsSync : Cmd
    {
        public Action<Cmd_leaderboardsSync.Response> OnResponse;

        public Cmd_leaderboardsSync(Cmd_leaderboardsSync.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "leaderboardsSync"; } }

            public class Parameters: Cmd.Parameters
            {
            }
        }

        public class Response: BaseResponse
        {
            /// <summary>
            /// An unassigned DateTime field holds DateTime.MinValue, which is worth checking before
            /// computing intervals from it.
            /// </summary>
            public System.DateTime lastLeaderboardSync;

            public List<LeaderboardInfo> activeLeaderboards;

            public System.DateTime serverTime;

            public string currentEventBracketLeaderboardNameForSend;

            public string seasonEngaged;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Question; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_leaderboardsSync.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_leaderboardsSync.Response) response); }
    }
}
