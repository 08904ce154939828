/*
 * Asks the server to unlock a repeatable mission set at a stated price in a chosen currency. The
 * constructor builds the request from the caller's parameters. The reply is decoded into Response
 * and handed to OnResponse. If HandleDefaultResponse is called instead, a reply with result "OK"
 * is built locally.
 */
using System;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	//----------------------------------------------------------
	//	Request
	//----------------------------------------------------------
	//	{"data": {"id": "TypeRandom_1", "price": 1000, "currencyType": "HC", "withConversion": true}, "command": "unlockRepeatableMissionsSet", "clientTime": "4/1/2015 7:28:40 AM"}
	
	//	{"data": {"id": "TypeRandom2", "price": 20, "currencyType": "HC", "withConversion": false}, "command": "unlockRepeatableMissionsSet", "userID": "XPhbDreUFf8b"}
	//----------------------------------------------------------
	//	id: str // id of mission set
	//	price: long // currency value which can be paid
	//	currencyType: str // name of currency type, could be one of {HC, QF, MC}

    //{"result":"OK","data":{"data":[{"PlayerLevel":3,"Gear":[{"Gun":0,"Casing":1}],"Soldiers":[0,1],"CurrentExp":4,"ExpRequired":11,"SoftCurrency":0,"ThirdCurrency":0,"FourthCurrency":0,"UnitsSetCount":1,"RepeatableMissionsSetCount":0,"MissionsRepeatingCount":0,"Missions":[{"id":"Campaign01_Mission01","unlocked":true,"done":true},{"id":"Campaign01_Mission02","unlocked":false,"done":false},{"id":"Campaign01_Mission03","unlocked":false,"done":false},{"id":"Campaign01_Mission04","unlocked":false,"done":false},{"id":"Campaign01_Mission05","unlocked":false,"done":false},{"id":"Campaign01_Mission06","unlocked":false,"done":false},{"id":"Campaign01_Mission07","unlocked":false,"done":false},{"id":"Campaign01_Mission08","unlocked":false,"done":false},{"id":"Campaign01_Mission09","unlocked":false,"done":false},{"id":"Campaign01_Mission10","unlocked":false,"done":false}]}]}}
    
	public class Cmd_unlockRepeatableMissionsSet : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_unlockRepeatableMissionsSet( Request.Parameters args )
		{
			Request request = new Request();
			request.parameters = args;
			
			BuildRequest( request );
		}

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Directive;
        }
        
		public class Request : CmdRequest
		{
			public Parameters parameters;

			/// <summary>
			/// Fields map to the sample's "id", "price", "currencyType" and "withConversion" keys.
			/// </summary>
			public class Parameters : Cmd.Parameters
			{
                public string id;
                /// <summary>
                /// A long, matching the "price: long" note in the request description.
                /// </summary>
                public long price;
                /// <summary>
                /// Uses the CountableItemType enum; the request samples show it sent by name, for
                /// example "HC".
                /// </summary>
                public CountableItemType currencyType;
                /// <summary>
                /// A bool that is sent unchanged; the samples show both true and false.
                /// </summary>
                public bool withConversion;
			}
			public override string command { get { return "unlockRepeatableMissionsSet"; } }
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

        /// <summary>
        /// Passes a locally built reply with result "OK" instead of a decoded one, so callers
        /// cannot tell from this object that no server text was read.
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
