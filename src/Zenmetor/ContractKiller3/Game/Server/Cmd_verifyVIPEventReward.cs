using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	//----------------------------------------------------------
    //	Request
    //----------------------------------------------------------
    //	 { "data": { "rewardIds": ["Cheese", "Milk", "Soymilk"]}, "command": "verifyVIPEventRewards", "playerId": "XPhbDreUFf8b", "clientTime": "2013-11-13T21:20:20.211794Z" }
    //----------------------------------------------------------
    //	id: list<str> // id of a rewards that have a match counterpart on a server-side
    //	verifiedRewardIds: list<str> // reward that was actually provided to a user
    
    //client -> server и чтобы сервер проверил
	
	 public class Cmd_verifyVIPEventReward : Cmd
        {
            public System.Action<Response> OnResponse;

            /// <summary>
            /// Sends reward ids for the server to check against its own list.
            /// </summary>
            public Cmd_verifyVIPEventReward(Request.Parameters args)
            {
                Request request = new Request();
                request.parameters = args;
                BuildRequest(request);
            }

            protected override CmdFlow GetFlow()
            {
                // Exchange flow: no default reply, so the listener runs only with the server's
                // verified list.
                return CmdFlow.Exchange;
            }

           
            public class Request : CmdRequest
            {
                public Parameters parameters;

                public class Parameters : Cmd.Parameters
                {
                    /// <summary>
                    /// Sent as a JSON array; an empty list asks about no rewards.
                    /// </summary>
                    public List<string> rewardIds;
                }

                public override string command
                {
                    get { return "verifyVIPEventRewards"; }
                }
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
			
			public class Response : BaseResponse
			{
				/// <summary>
				/// Only the ids the server confirms as granted; compare it to the sent list to find
				/// rejected ones.
				/// </summary>
				public List<string> verifiedRewardIds;
			}
    }
}
