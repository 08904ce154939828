using System;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
    //----------------------------------------------------------
    //	Request
    //----------------------------------------------------------
    //	// {"data": {"opponentID": "JC09WTJ0JI8X", "revengedMailID": "12412"}, "command": "startChallengeDuel", "userID": "XPhbDreUFf8b", "clientTime": "4/1/2015 7:32:29 AM"}
    //----------------------------------------------------------
    //	revengedMailID: String, mandatory // duel's mail id
    //	opponentID: String, mandatory // opponent's id
    //	today: String, mandatory // user's current date
    //	locale: String, mandatory // user's locale, if user's not R&D one, the user will be marked as EU
    //
    //----------------------------------------------------------
    //	result
    //	OK
    //

    //----------------------------------------------------------
    //	Response
    //----------------------------------------------------------
    //	{"result": "NOT_USER_MAIL"}
    //----------------------------------------------------------
    //	result: String	// desired status message from server

    public class Cmd_startChallengeDuel : Cmd
    {
        public Action<Response> OnResponse;

        /// <summary>
        /// Opens a duel against the given opponent; revengedMailID ties it to a revenge mail.
        /// </summary>
        public Cmd_startChallengeDuel( Request.Parameters args )
        {
            Request request = new Request();
            request.parameters = args;

            BuildRequest( request );
        }

        protected override CmdFlow GetFlow()
        {
            // Directive flow, so a missing reply reaches the listener as result "OK", never as an
            // error status such as NOT_USER_MAIL.
            return CmdFlow.Directive;
        }
        
        public class Request : CmdRequest
        {
            public Parameters parameters;

            public class Parameters : Cmd.Parameters
            {
                public string opponentID;
                public string revengedMailID;
                /// <summary>
                /// DateTime is a value type, so an unset start time is sent as DateTime.MinValue.
                /// </summary>
                public System.DateTime startDuelTime;
            }
            public override string command { get { return "startChallengeDuel"; } }
        }
        
        protected override object BuildResponse( string response )
        {
            return Zenmetor.JSON.JSONCodec.Decode< Response >( response, "Zenmetor.ContractKiller3.Game.Server." );
        }

        protected override void HandleResponse()
        {
            if( OnResponse != null )
            {
				OnResponse( (Response)response );
			}
		}

        protected override void HandleDefaultResponse()
        {
            if( OnResponse != null )
            {
				// Synthesized OK; only a decoded reply can carry a failure string.
				OnResponse( new Response(){ result="OK" } );
			}
		}

		public class Response : BaseResponse
		{
			public string result;
        }
    }
}
