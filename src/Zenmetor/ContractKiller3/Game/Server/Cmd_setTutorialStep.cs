using System;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
	//----------------------------------------------------------
	//	Request
	//----------------------------------------------------------
	// {"data": {"step": 4}, "command": "setTutorialStep", "userID": "XPhbDreUFf8b"}
	// {"data": {"step": 4}, "command": "setTutorialStep", "userID": "XPhbDreUFf8b", "clientTime": "4/1/2015 7:31:16 AM"}
    //----------------------------------------------------------
	// desired fieldName: today, type: string, description: User's current date (based on UserInfo.TimezoneOffset)
	// desired fieldName: step, type: integer, description: Server command to synchronise tutorial step

	public class Cmd_setTutorialStep : Cmd
	{
		public Action<Response> OnResponse;

		/// <summary>
		/// The step is typed as TutorialData.Step, so only values of that enum reach the server.
		/// </summary>
		public Cmd_setTutorialStep( Request.Parameters args )
		{
			Request request = new Request();
			request.parameters = args;

			BuildRequest( request );
    		}

		 protected override CmdFlow GetFlow()
        {
            // Directive flow: a missing reply is reported to the listener as "OK" through
            // HandleDefaultResponse.
            return CmdFlow.Directive;
        }
        
//----------------------------------------------------------
        //	Response
        //----------------------------------------------------------
        //	{"result": "OK"}
        //----------------------------------------------------------
        //	"result": String		// desired status message from server
        //
        //----------------------------------------------------------
        //	status
        //	OK
        //
		
		public class Request : CmdRequest
		{
			public Parameters parameters;

			public class Parameters : Cmd.Parameters
			{
                /// <summary>
                /// Sent in place of the integer step shown in the sample JSON; how the enum is
                /// encoded depends on the codec.
                /// </summary>
                public TutorialData.Step step;
			}
			public override string command { get { return "setTutorialStep"; } }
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
				// Synthesized success; the listener receives this when no server reply is decoded.
				OnResponse( new Response(){ result="OK" } );
			}
		}

		public class Response : BaseResponse
		{
			public string result;
        }
	}
}
