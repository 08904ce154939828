using Zenmetor.JSON;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Asks the server for a PvP opponent (opponentID empty) or for the one to take revenge on. A bot
    /// opponent comes as botData only, and the client builds its stats.
    /// </summary>
    public class Cmd_findOpponent : Cmd
    {
        public Action<Cmd_findOpponent.Response> OnResponse;

        public Cmd_findOpponent(Cmd_findOpponent.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "findOpponent"; } }

            public class Parameters: Cmd.Parameters
            {
                /// <summary>
                /// Empty to search for a new opponent.
                /// </summary>
                public string opponentID;

                public bool withConversion;
            }
        }

        public class Response: BaseResponse
        {
            /// <summary>
            /// Null when no opponent was found.
            /// </summary>
            public OpponentStatsPVP opponentStats;

            public DuelData duelData;

            public BotData botData;

            /// <summary>
            /// The opponent is banned and cannot be attacked.
            /// </summary>
            public bool banned;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Question; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_findOpponent.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_findOpponent.Response) response); }
    }
}
