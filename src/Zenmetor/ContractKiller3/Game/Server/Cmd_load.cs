/*
 * Sends the player's locale with the "load" command and decodes the reply into a GameState plus
 * server and leaderboard timing, which then goes to OnResponse. The class also supplies a
 * localized status text. It returns false from IsPlayStateSynchronizationRequired to turn
 * play-state synchronization off for itself.
 */
using Zenmetor.JSON;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_load : Cmd
    {
        public Action<Cmd_load.Response> OnResponse;

        public Cmd_load(Cmd_load.Request.Parameters args)
        { Request request = new Request(); request.parameters = args; BuildRequest(request); }

        public class Request: CmdRequest
        {
            public Request.Parameters parameters;
            public override string command { get { return "load"; } }

            public class Parameters: Cmd.Parameters
            {
                public string locale;
            }
        }

        public class Response: BaseResponse
        {
            public GameState data;

            public System.DateTime serverTime;

            public System.DateTime lastLeaderboardSync;

            public List<LeaderboardInfo> activeLeaderboards;
        }

        protected override CmdFlow GetFlow()
        { return CmdFlow.Question; }

        /// <summary>
        /// Returns the LID_LOADING_PROFILE string through GetParticularString, which also takes a
        /// descriptive context text.
        /// </summary>
        public override string GetStatusMessage()
        { return Localization.Strings.GetParticularString("Message when game is loading player data from server", "LID_LOADING_PROFILE"); }

        /// <summary>
        /// Returning false opts this command out of whatever step the base class makes depend on
        /// this method.
        /// </summary>
        protected override bool IsPlayStateSynchronizationRequired()
        { return false; }

        protected override object BuildResponse(string response)
        { return JSONCodec.Decode<Cmd_load.Response>(response, "Zenmetor.ContractKiller3.Game.Server."); }

        protected override void HandleResponse()
        { if(OnResponse != null) OnResponse((Cmd_load.Response) response); }
    }
}
