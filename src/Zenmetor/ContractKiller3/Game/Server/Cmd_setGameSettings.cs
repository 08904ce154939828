using System;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	//----------------------------------------------------------
	//	Request
	//----------------------------------------------------------
	// {"data": {"musicEnabled":true, "soundsEnabled":true, "sensivityLevel":1, "notificationsEnabled":true, "braggingEnabled": true}, "command": "setGameSettings", "userID": "XPhbDreUFf8b"}
	// {"data": {"musicEnabled":true, "soundsEnabled":true, "sensivityLevel":1, "notificationsEnabled":true, "braggingEnabled": true}, "command": "setGameSettings", "userID": "XPhbDreUFf8b", "clientTime": "4/1/2015 7:28:40 AM"}
    //----------------------------------------------------------
	// desired fieldName: braggingEnabled, type: boolean, description: , required: false
	// desired fieldName: today, type: string, description: User's current date (based on UserInfo.TimezoneOffset)
	// desired fieldName: musicEnabled, type: boolean, description: , required: false
	// desired fieldName: soundsEnabled, type: boolean, description: , required: false
	// desired fieldName: sensivityLevel, type: integer, description: , required: false
	// desired fieldName: notificationsEnabled, type: boolean, description: , required: false
	
	public class Cmd_setGameSettings : Cmd
	{
		/// <summary>
		/// Invoked at most once per command, either with the decoded reply or with a synthesized OK
		/// reply; left null, the command still runs but nobody hears the outcome.
		/// </summary>
		public System.Action<Response> OnResponse;

		/// <summary>
		/// The caller fills every field; all five are plain value types, so any field left unset is
		/// sent as false or zero, not omitted.
		/// </summary>
		public Cmd_setGameSettings( Request.Parameters args )
		{
			Request request = new Request();
			request.parameters = args;

			// BuildRequest runs after parameters are attached, so the serialized request carries
			// them.
			BuildRequest( request );
		}

        protected override CmdFlow GetFlow()
        {
            // Directive flow: this command is paired with HandleDefaultResponse, which treats a
            // missing reply as success.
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

        //----------------------------------------------------------
        //	Request
        //----------------------------------------------------------
        //	{"musicEnabled":false, "soundsEnabled":false, "sensivityLevel":0, "notificationsEnabled":false}
        //
        //----------------------------------------------------------
        //	musicEnabled: bool, optional // whether background music enabled
        //	soundsEnabled: bool, optional // whether sounds enabled
        //	sensivityLevel: int, optional // level of sensitivity of control stick
        //	notificationsEnabled: bool, optional // whether notifications are enabled

        public class Request : CmdRequest
        {
            public Parameters parameters;

            public class Parameters : Cmd.Parameters
            {
                public bool musicEnabled;
                public bool soundsEnabled;
                public int sensivityLevel;
                public bool notificationsEnabled;
                public bool braggingEnabled;
            }
            public override string command { get { return "setGameSettings"; } }
        }

        protected override object BuildResponse( string response )
        {
            // The namespace prefix lets the codec resolve type names inside this namespace; the
            // decoded reply is stored as response and cast in HandleResponse.
            return Zenmetor.JSON.JSONCodec.Decode< Response >( response, "Zenmetor.ContractKiller3.Game.Server." );
        }

        protected override void HandleResponse()
        {
            if( OnResponse != null )
            {
				// The cast holds because BuildResponse always decodes to Response.
				OnResponse( (Response)response );
			}
		}

        protected override void HandleDefaultResponse()
        {
            if( OnResponse != null )
            {
				// Without a server reply the listener gets result "OK", so callers cannot tell a
				// real confirmation from a synthesized one.
				OnResponse( new Response(){ result="OK" } );
			}
		}

		public class Response : BaseResponse
		{
			public string result;
        }
    }
}
