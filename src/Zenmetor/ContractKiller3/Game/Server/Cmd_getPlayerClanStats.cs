/*
 * Sends one playerId with the "getPlayerClanStats" command and decodes the reply into clan name
 * and level, the player's level, a long vp and a banned flag. The decoded reply then goes to
 * OnResponse.
 */
using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_getPlayerClanStats : Cmd
    {
        public Action<Cmd_getPlayerClanStats.Response> OnResponse;

        public Cmd_getPlayerClanStats(Cmd_getPlayerClanStats.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "getPlayerClanStats"; } }

            public class Parameters: Cmd.Parameters
            {
                /// <summary>
                /// This id is not validated here, and null goes into the request as is.
                /// </summary>
                public string playerId;
            }
        }

        public class Response: BaseResponse
        {
            public string clanName;

            public int clanLevel;

            public int level;

            public long vp;

            public bool banned;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Question; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_getPlayerClanStats.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        /// <summary>
        /// If no OnResponse is subscribed, the decoded reply is discarded.
        /// </summary>
        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_getPlayerClanStats.Response) response); }
    }
}
