using System;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Validates an in-app purchase through the store validation service (GVS) instead of Gluon; the
	/// reply says whether the store transaction may be finished and the purchase given.
	/// </summary>
	public class Cmd_IAPValidateGVS : Cmd
	{
		public string associatedProductId;
		public Action<IAPResponse> OnResponse;

		/// <summary>
		/// productId is kept so the caller can match the reply to the purchase, since IAPResponse does
		/// not carry it.
		/// </summary>
		public Cmd_IAPValidateGVS( Request.Parameters args, string productId )
		{
			Request request = new Request();
			request.parameters = args;

			BuildRequest( request );
			associatedProductId = productId;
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
				public string productId;
				public GVS2ValidationData data;

				public class GVS2ValidationData
				{
					/// <summary>
					/// "googleplay" or "amazon".
					/// </summary>
					public string store;
					/// <summary>
					/// The store's receipt.
					/// </summary>
					public string payload;
					public GVS2AnalyticsData analyticsData;
					public GVS2Identifier identifier;
				}

				public class GVS2Identifier
				{
					public GVS2Attribute deviceAttribute;
					public GVS2Attribute userAttribute;
				}

				public class GVS2Attribute
				{
					public string type;
					public string value;
				}

				/// <summary>
				/// The price the player paid, in the store's local currency.
				/// </summary>
				public class GVS2AnalyticsData
				{
					public double localCurrencyAmount;
					public string localCurrencyCode;
				}
			}
			public override string command { get { return "IAPValidateGVS"; } }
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
				// An empty reply leaves shouldFinalize false, so a missing reply never finalizes the
				// purchase.
				OnResponse( new IAPResponse() );
			}
		}
	}
}
