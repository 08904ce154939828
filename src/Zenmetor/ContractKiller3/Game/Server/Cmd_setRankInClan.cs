using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
	// ------------------------------------- Request -----------------------------
	/*
		{
		    "data" : {
		    	"userId": "qazwsx",
		        "rank":   "Member",	
		    },
		    "command" : "setRankInClan",
		    "userID": "XPhbDreUFf8b"
		}
    */
	// "rank": Enum (ClanMemberState.Rank) {Member, Officer, Diplomat, Leader}
	
	public class Cmd_setRankInClan : Cmd
	{
        private const string COMMAND_NAME = "setRankInClan";

        public Action<Response> OnResponse;

		/// <summary>
		/// Parameters are wrapped in a Request and serialized by BuildRequest before the command is
		/// queued.
		/// </summary>
		public Cmd_setRankInClan( Request.Parameters args )
		{
			Request request = new Request();
			request.parameters = args;

			BuildRequest( request );
		}

        protected override CmdFlow GetFlow()
        {
            // Exchange flow: no HandleDefaultResponse is defined here, so the listener only fires
            // on a decoded server reply.
            return CmdFlow.Exchange;
        }

		// ------------------------------------ Response -------------------------------
		/*
            {
               "status" : "Player_not_found",
               "result" : "ERROR" 
            }

            result: "OK"|"ERROR",
			status: "Success", "Player_not_found", "cannot_be_permission"
			newMemberRank: "Member", "Officer", "Diplomat", "Leader"
		 */

        public enum Status
        {
            Success,
            Player_not_found,
            /// <summary>
            /// Member names must match the server's status strings exactly, including case, since
            /// the codec maps them by name.
            /// </summary>
            cannot_be_permission
        }

		public class Response : BaseResponse
		{
			public Status status;
			/// <summary>
			/// Holds the rank the member ends up with; on an error status it may be absent and left
			/// at the enum default.
			/// </summary>
			public ClanMemberState.Rank newMemberRank;
        }

		// "status": "Player_not_found" - '$user_id' user with your id wasn't found;
		// "result": "OK" - rank is successfully assigned

		protected override object BuildResponse( string response )
        {
            return Zenmetor.JSON.JSONCodec.Decode< Response >( response, "Zenmetor.ContractKiller3.Game.Server." );
        }

        protected override void HandleResponse()
        {
			if( OnResponse != null )
				OnResponse( (Response)response );
        }

        public class Request : CmdRequest
        {
            public override string command { get { return COMMAND_NAME; } }

			public Parameters parameters;

			public class Parameters : Cmd.Parameters
			{
                public string userId;
				/// <summary>
				/// Serialized by enum name; the comment above lists Member, Officer, Diplomat,
				/// Leader.
				/// </summary>
				public ClanMemberState.Rank rank;
			}
		}
    }
}
