/*
 * Asks the server to start a mission by id. The constructor wraps the caller's parameters in a
 * Request and hands it to BuildRequest. The reply JSON is decoded into Response and passed to
 * OnResponse when a handler is set. If HandleDefaultResponse is called instead, OnResponse
 * receives a locally built reply whose result is "OK".
 */
using System;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
	//----------------------------------------------------------
	//	Request
	//----------------------------------------------------------
	//	{"data": {"missionID": "example_mission2"}, "command": "startMission", "userID": "XPhbDreUFf8b", "clientTime": "4/1/2015 7:32:30 AM"}
	//----------------------------------------------------------
	//	missionID: String // desired mission id
	//
	//----------------------------------------------------------
	//	result
	//	OK
	//

	//----------------------------------------------------------
	//	Response
	//----------------------------------------------------------
	//	{"result": "LOCK_MISSION", "sectorCounter": 8}
	//----------------------------------------------------------
	//	result: String
	//	sectorCounter: int



	public class Cmd_startMission : Cmd
	{
		/// <summary>
		/// Optional callback; when it is null, a decoded reply is simply dropped.
		/// </summary>
		public Action<Response> OnResponse;

		public Cmd_startMission( Request.Parameters args )
		{
			Request request = new Request();
			request.parameters = args;
			
			// The parameters must be set before BuildRequest, because the request is built from
			// this Request object.
			BuildRequest( request );
		}

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Directive;
        }
        
		public class Request : CmdRequest
		{
			public Parameters parameters;

			public class Parameters : Cmd.Parameters
			{
                public string missionID;
			}
			public override string command { get { return "startMission"; } }
		}
		
		protected override object BuildResponse( string response )
        {
            // The namespace prefix is the one every command in this namespace passes to the codec
            // when decoding.
            return Zenmetor.JSON.JSONCodec.Decode< Response >( response, "Zenmetor.ContractKiller3.Game.Server." );
        }

        protected override void HandleResponse()
        {
            if( OnResponse != null )
            {
				OnResponse( (Response)response );
			}
		}

        /// <summary>
        /// Does not read any server text: it builds a Response whose result is "OK" and passes that
        /// to the callback.
        /// </summary>
        protected override void HandleDefaultResponse()
        {
            if( OnResponse != null )
            {
				OnResponse( new Response(){ result="OK" } );
			}
		}

		public class Response : BaseResponse
		{
			public string result;
        }
    }
}
