/*
 * Sends a store receipt for server validation under the command name "IAPValidate" and returns the
 * verdict as an IAPResponse. The constructor builds the request and then records the product id,
 * so the command object keeps track of which purchase it belongs to. While the request is pending
 * it shows a localized "purchase is being processed" message. Decoded replies and the default
 * reply both go to OnResponse.
 */
using System;
using zenmetor.Gluon;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
	//----------------------------------------------------------
	//	Request
	//---------------------------------------------------------- 
	//OK: {"clientTime":"2013-10-08T14:23:39.11139Z","userID":"jahhf217123","command":"IAPValidate","data":{"platform":"ios","data":{"productId":"iap_90_crystals_v0","receipt":"antifraudtestdata"}}}
	//Bad: {"clientTime":"2013-10-08T14:23:39.11139Z","userID":"jahhf217123","command":"IAPValidate","data":{"platform":"ios","data":{"productId":"iap_90_crystals_v0","receipt":"antifraudtestdatabad"}}}

	/// <summary>
	/// Activates a command for validating whether the In-App Purchase was successful, i.e. that player will be provided the corresponding bonuses / game cash.
	/// </summary>
	public class Cmd_validateIAP : Cmd
	{
		/// <summary>
		/// Copy of args.data.productId taken at construction time; callers use it to match this
		/// command to a purchase.
		/// </summary>
		public string associatedProductId;
		public Action<IAPResponse> OnResponse;

		public Cmd_validateIAP( Request.Parameters args )
		{
			Request request = new Request();
			request.parameters = args;
			
			BuildRequest( request );
			// Reads args.data after the request has been built, so args.data must not be null or
			// the constructor throws.
			associatedProductId = args.data.productId;
		}

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Directive;
        }
        
        public override string GetStatusMessage()
        {
            return Strings.GetParticularString("Message when game requesting server to validate IAP purchase", "LID_YOUR_PURCHASE_IS_BEING_PROCESSED");
        }

		public class Request : CmdRequest
		{
			public Parameters parameters;

			public class Parameters : Cmd.Parameters
			{
                /// <summary>
                /// Platform of the store, shown as "platform":"ios" in the samples.
                /// </summary>
                public PlatformType platform;
				public GluonValidationData data;

				public class GluonValidationData
				{
					public string productId;
					public string receipt;
				}
			}
			/// <summary>
			/// The command name on the wire differs from the class name.
			/// </summary>
			public override string command { get { return "IAPValidate"; } }
		}

		protected override object BuildResponse( string response )
        {
            return Zenmetor.JSON.JSONCodec.Decode< IAPResponse >( response, "Zenmetor.ContractKiller3.Game.Server." );
        }

		protected override void HandleResponse()
		{
			if( OnResponse != null )
			{
				OnResponse( (IAPResponse)response );
			}
		}

        protected override void HandleDefaultResponse()
        {
            if( OnResponse != null )
			{
				// The default reply is a new IAPResponse with default values: shouldFinalize and
				// consumed are false, and errorType is the enum's zero value.
				OnResponse( new IAPResponse() );
			}
		}
    }
}
