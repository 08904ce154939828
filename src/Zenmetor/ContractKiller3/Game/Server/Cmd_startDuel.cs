using System;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	//----------------------------------------------------------
	//	Request
	//----------------------------------------------------------
	// {"data": {"opponentID": "24332423", "revengedMailID": "43242"}, "command": "startDuel", "userID": "DN1X9I2PHUE3", "clientTime": "4/1/2015 7:26:48 AM"}
    //----------------------------------------------------------
	// desired fieldName: opponentID, type: string, description: id of opponent
	// desired fieldName: today, type: string, description: User's current date (based on UserInfo.TimezoneOffset)
	// desired fieldName: revengedMailID, type: integer, description: id of message with "I want revenge" request

	// {"data": {"opponentID": "irrCLAT1gBKY","revengedMailID":"0.9"}, "command": "startDuel", "clientTime": "zzzzzzzzzzzzzzzzzzzzzzzzzz", "userID": "7uvA6I1T2bfu"}
	
	public class Cmd_startDuel : Cmd
	{
		public Action<Response> OnResponse;

		/// <summary>
		/// Same flow as Cmd_startChallengeDuel, with the extra allIn flag.
		/// </summary>
		public Cmd_startDuel( Request.Parameters args )
		{
			Request request = new Request();
			request.parameters = args;

			BuildRequest( request );
		}

        protected override CmdFlow GetFlow()
        {
            // Directive flow: a missing reply is reported as "OK".
            return CmdFlow.Directive;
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
				OnResponse( new Response(){ result="OK" } );
			}
		}

		public class Request : CmdRequest
		{
			public Parameters parameters;

			public class Parameters : Cmd.Parameters
			{
                public string opponentID;
                public string revengedMailID;
                /// <summary>
                /// Defaults to false when the caller does not set it.
                /// </summary>
                public bool allIn;
            } 
			public override string command { get { return "startDuel"; } }
        }
        
		public class Response : BaseResponse
		{
			public string result;
        }
    }
}
