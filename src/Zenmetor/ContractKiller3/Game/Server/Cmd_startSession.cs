/*
 * Starts a player session by sending the locale and decoding the full game state from the reply.
 * It runs as a Question flow. It shows a localized "loading profile" status while it waits, and it
 * tells the base class that the play state does not need to be synchronized first. The decoded
 * Response goes to OnResponse when a handler is set. This command does not override
 * HandleDefaultResponse.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
	//----------------------------------------------------------
	//	Request
	//----------------------------------------------------------
	//	{"data": {}, "command": "startSession", "userID": "XPhbDreUFf8b", "clientTime": "4/1/2015 7:16:55 AM"}
	//----------------------------------------------------------
	//	String today - desired value is computed appropriate to user's time zone offset
	//

	//	[JSON]
	//	{"clientTime":"2013-10-04T11:12:51.72026Z","userID":"","command":"startSession","data":{"locale":"en_US"}}

	public class Cmd_startSession : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_startSession( Request.Parameters args )
		{
			Request request = new Request();
			request.parameters = args;

			BuildRequest( request );
		}
        
        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Question;
        }

        public override string GetStatusMessage()
        {
            // The first argument is context text for translators, and the second is the
            // localization id.
            return Strings.GetParticularString("Message when game is loading player data from server", "LID_LOADING_PROFILE");
        }

        /// <summary>
        /// Returns false, so this command is exempt from the play-state synchronization step.
        /// </summary>
        protected override bool IsPlayStateSynchronizationRequired()
        {
            return false;
        }

        public class Request : CmdRequest
		{
			public Parameters parameters;

			public class Parameters : Cmd.Parameters
			{
				/// <summary>
				/// A locale string such as "en_US", as in the JSON sample above.
				/// </summary>
				public string locale;
			}
			public override string command { get { return "startSession"; } }
		}

		protected override object BuildResponse( string response )
        {
            return Zenmetor.JSON.JSONCodec.Decode< Response >( response, "Zenmetor.ContractKiller3.Game.Server." );
        }

        protected override void HandleResponse()
        {
            if ( OnResponse != null )
                OnResponse( (Response)response );
		}

		/// <summary>
		/// Session payload: the game state, the server clock, a build tag, the time of the last
		/// leaderboard sync and the leaderboards that are active now.
		/// </summary>
		public class Response : BaseResponse
		{
			public GameState data;
			public DateTime serverTime;
			public string buildTag;
			public DateTime lastLeaderboardSync;
			public List<LeaderboardInfo> activeLeaderboards;
        }
    }
}
